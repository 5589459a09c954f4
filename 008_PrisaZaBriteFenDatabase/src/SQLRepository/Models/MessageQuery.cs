/*
 * Groups one MessageType with its Query entries. Both are private, and the constructor starts the
 * list empty, never null.
 */
using PrisaZa.BriteFen.Database.SQLRepository.Enums;
using PrisaZa.BriteFen.Objects.Messages;
using System.Collections.Generic;

namespace PrisaZa.BriteFen.Database.SQLRepository.Models
{
    internal class MessageQuery
    {
        private MessageType MessageType { get; set; }
        private IList<Query> Queries { get; set; }

        public MessageQuery() { Queries = new List<Query>(); }
    }
}
