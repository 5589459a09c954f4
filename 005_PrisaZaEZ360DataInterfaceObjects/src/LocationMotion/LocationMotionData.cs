/*
 * Groups motion records of one subtype under a single location and controller.
 */
namespace PrisaZa.EZ360DataInterface.Objects.LocationMotion
{
    public class LocationMotionData<T> where T: MotionData
    {
        public long LocationId { get; set; }
        public long ControllerId { get; set; }
        public T[] Items { get; set; }
    }
}
