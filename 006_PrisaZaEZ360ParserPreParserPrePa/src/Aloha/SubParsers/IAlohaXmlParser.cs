/*
 * Defines Aloha XML helpers. They read values out of a body string, turn a Message into an
 * XElement and a date, and merge two elements. They also build XElements for GND events and cash
 * operations.
 */
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Xml.Linq;
using ETransaction = PrisaZa.BriteFen.Objects.Transactions.Transaction;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.Models.Repositories;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Aloha.SubParsers
{
    interface IAlohaXmlParser
    {
        string ParseBody(string body, string item);
        XElement ParseBody(Message message);
        DateTime ParseBodyDate(XElement body);
        void MergeElements(XElement parentA, XElement parentB);
        /// <summary>
        /// Besides the output element and transaction, it receives the repository and a
        /// GndPreParser, so the generated XML can draw on both.
        /// </summary>
        XElement GenerateGndEventXml(XElement posoutput, IAlohaRepository repository, GndPreParser gndPreParser, ETransaction alohaTransaction);
        XElement GenerateCashOperationXml(CashOperation cashOperation);
    }
}
