namespace PrisaZa.EZ360Parser.PreParser.PreParsers.MicrosSimphony.Entities
{
    /// <summary>
    /// A workstation seen in Simphony events and the sale currently open on it.
    /// </summary>
    internal class SimphonyRegister
    {
        public int Id { get; }

        public string Name { get; }

        public ProtoTransaction CurrentTransaction { get; set; }

        public SimphonyRegister(int id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
