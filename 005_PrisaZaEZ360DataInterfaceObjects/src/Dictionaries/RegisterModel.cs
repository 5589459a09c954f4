/*
 * Dictionary entry for a register model, with a flag for whether actions are available.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Dictionaries
{
    public class RegisterModel : DictionaryEntity
    {
        public bool ActionsAvailable { get; set; }
    }
}
