/*
 * Record for one license-plate read by a camera. It carries the arrival and departure times, the
 * image path or body, and audit fields. Three reporting keys are derived from ArrivedOn the first
 * time they are read and then cached, unless a value was assigned before that. ToString gives a
 * short summary of location, controller, camera and arrival time for logging.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.LicensePlate
{
    public class LicensePlate
    {
        public long? LicensePlateID { get; set; }

        private int? _businessDayKey;
        /// <summary>
        /// Built on first read by formatting ArrivedOn as yyyyMMdd and parsing it as an int. After
        /// that the cached value is returned, so changing ArrivedOn later does not update it.
        /// Assigning null clears the cache, so the next read recomputes the key.
        /// </summary>
        public int? BusinessDayKey
        {
            get
            {
                if (!_businessDayKey.HasValue)
                {
                    _businessDayKey = Convert.ToInt32(ArrivedOn.ToString("yyyyMMdd"));
                }

                return _businessDayKey;
            }
            set
            {
                _businessDayKey = value;
            }
        }

        private short? _businessTimeKey;
        /// <summary>
        /// The hour of ArrivedOn (0 to 23), computed and cached the same way as BusinessDayKey.
        /// </summary>
        public short? BusinessTimeKey
        {
            get
            {
                if (!_businessTimeKey.HasValue)
                {
                    _businessTimeKey = Convert.ToInt16(ArrivedOn.Hour);
                }

                return _businessTimeKey;
            }
            set
            {
                _businessTimeKey = value;
            }
        }

        private short? _businessTimeExtKey;
        /// <summary>
        /// Quarter-hour slot of the day, from 0 to 95. For example, 14:37 gives 14*4 + 37/15 = 56 +
        /// 2 = 58, because integer division drops the remainder.
        /// </summary>
        public short? BusinessTimeExtKey
        {
            get
            {
                if (!_businessTimeExtKey.HasValue)
                {
                    _businessTimeExtKey = Convert.ToInt16((ArrivedOn.Hour * 4) + (ArrivedOn.Minute / 15));
                }

                return _businessTimeExtKey;
            }
            set
            {
                _businessTimeExtKey = value;
            }
        }
        public long SystemID { get; set; }
        public long LocationID { get; set; }
        public long ControllerID { get; set; }
        public long CameraID { get; set; }
        public string PathToImage { get; set; }
        public string RecognizedLP { get; set; }
        public DateTime ArrivedOn { get; set; }
        public DateTime? LeftOn { get; set; }
        public int? SpeedOfService { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public long? ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string ImageBody { get; set; }
        public override string ToString()
        {
            return string.Format("Location {0}. Controller: {1}. CameraID : {2}. Date: {3}", LocationID, ControllerID, CameraID, ArrivedOn);
        }
    }
}
