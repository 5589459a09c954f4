namespace PrisaZa.BriteFen.Objects.Dictionaries
{
    /// <summary>
    /// Content tag for multi-language module
    /// </summary>
    public class TagContent : DBObject
    {
    }
}
