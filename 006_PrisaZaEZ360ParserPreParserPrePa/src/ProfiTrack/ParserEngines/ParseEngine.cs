/*
 * Parses one message body into raw ProfiTrack records. ParseData gets tab-separated text from one
 * of two places: the first child element of an XML body (its data attribute, otherwise its text),
 * or the body itself as plain text. It loads each line into a DataTable that adds columns as
 * needed, then turns each row into a record and routes it. Every raw transaction the router
 * returns is collected in the result container. Bodies that mention status_info are marked parsed
 * and yield no records. The table and the container live as long as the engine, so a second call
 * on the same engine would keep the earlier rows and results.
 */
using PrisaZa.DatabaseNotifications;
using PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.Models;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions;
using PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.ProfiTrack.ParserEngines
{
    using EZ360Parser.PreParser.PreParsers.ProfiTrack.DataGenerators;

    class ParseEngine
    {
        private readonly string delimiter;
        private DataTable dataTable;

        private ResultContainer resultContainer;
        private ProfiTrackPreParser preParser;
        private RecordCreator recordCreator;
        private RecordDispositor recordDispositor;

        public ParseEngine(ProfiTrackPreParser preParser)
        {
            // This string is passed to Regex.Split as a pattern. A tab has no special meaning in a
            // regular expression, so lines split at each tab.
            delimiter = "\t";
            dataTable = new DataTable();
            this.preParser = preParser;
            resultContainer = new ResultContainer();

            recordCreator = new RecordCreator(preParser);
        }

        public ResultContainer ParseData(Message message)
        {
            XNode xNode;
            try
            {
                // Any parse failure, such as a body that is not XML, falls through to the
                // status_info or plain-text branches below. An XML body with no child nodes also
                // leaves xNode null.
                xNode = XElement.Parse(message.Body).FirstNode;
            }
            catch (Exception)
            {
                xNode = null;
            }

            if (xNode != null)
            {
                var xElement = XElement.Parse(xNode.ToString());
                // When both exist, the data attribute is used instead of the element's text.
                var text = xElement?.Attribute("data")?.Value 
                    ?? xElement?.Value;
                ImportToDataTable(text);
                IterateDataRows(message);
            }
            else if (message.Body.ToLowerInvariant().Contains("status_info"))
            {
                message.Status = MessageStatus.PARSED;
            }
            else
            {
                ImportToDataTable(message.Body);
                IterateDataRows(message);
            }
            
            return resultContainer;
        }

        private void ImportToDataTable(string text)
        {
            // Accepts CRLF, CR or LF line endings. A trailing newline yields an empty last line,
            // which IterateDataRows later skips.
            var split = Regex.Split(text, "\r\n|\r|\n");

            foreach (string rowData in split)
            {
                var dataRow = dataTable.NewRow();
                var dataSegment = Regex.Split(rowData, delimiter);
                var columns = dataSegment.Count();
                var tableColumns = dataTable.Columns.Count;
                // When a line has more fields than the table has columns, new columns are added
                // and named by index. With 3 columns and a 5-field line, columns "3" and "4" are
                // added.
                if (columns > tableColumns)
                {
                    for (int i = 0; i < columns - tableColumns;  i++)
                    {
                        var column = tableColumns + i;
                        dataTable.Columns.Add(column.ToString());
                    }
                }

                dataRow.ItemArray = dataSegment;
                dataTable.Rows.Add(dataRow);
            }
        }

        private void IterateDataRows(Message message)
        {
            RawTransaction rawTransaction = null;
            RecordRegisterStart recordRegisterStart = null;
            RecordExportStart recordExportStart = null;

            // A new router is made on each call and given the table and this message.
            recordDispositor = new RecordDispositor
                (dataTable, rawTransaction, recordRegisterStart, recordExportStart, message);

            foreach (DataRow dataRow in dataTable.Rows)
            {
                // Rows whose first field is empty, such as blank lines, are skipped before any
                // record is created.
                if (dataRow == null || dataRow[0] == null || dataRow[0].ToString() == "")
                    continue;
                var record = recordCreator.CreateRecordObject(dataRow);
                var result = recordDispositor.RouteRecord(record);

                if (result != null)
                {
                    resultContainer.RawTransactions.Add(result);
                }
            }
        }
    }
}
