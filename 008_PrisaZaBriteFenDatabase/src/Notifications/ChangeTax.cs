/*
 * Applies one database change notification for a tax row to the repository's Taxes dictionary,
 * keyed by ID, in the same way as the other change types. Delete removes a cached tax. Insert
 * loads the row through the sales context only when it is not already cached. Update reloads the
 * row and copies only Name and DisplayAs onto the cached object, so any other changed column has
 * no effect here.
 */
using System;

using PrisaZa.BriteFen.Objects;

namespace PrisaZa.BriteFen.Database.Notifications
{
    public class ChangeTax : DBChange
    {
        public override void Delete(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // The tax is read before Remove so its Name can go into the message. An uncached ID
            // only produces a "does not exist" message.
            if (repository.Taxes.ContainsKey(ID))
            {
                Objects.Taxes.Tax tax = repository.Taxes[ID];
                repository.Taxes.Remove(ID);

                action?.Invoke(string.Format("TAX: {0}({1}) has been removed from repository", tax.Name, tax.ID));
            }
            else action?.Invoke(string.Format("TAX: does not exist ({0}) in repository and has not been removed from repository", this.ID));
        }

        public override void Insert(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // An already cached tax is reported and left untouched, which keeps Add from meeting a
            // duplicate key.
            if (!repository.Taxes.ContainsKey(ID))
            {
                // A null result is reported as absent from the database, and nothing is added.
                Objects.Taxes.Tax tax = dbm.Sales.GetTaxById(repository, ID, DBOption.BY_IDS);
                if (tax != null)
                {
                    repository.Taxes.Add(tax.ID, tax);
                    action?.Invoke(string.Format("TAX: {0}({1}) has been inserted into repository.", tax.Name, tax.ID));
                }
                else action?.Invoke(string.Format("TAX: does not exist ({0}) in database and has not been inserted into repository.", this.ID));
            }
            else
            {
                Objects.Taxes.Tax tax = repository.Taxes[ID];
                action?.Invoke(string.Format("TAX: {0}({1}) has already been loaded into repository.", tax.Name, tax.ID));
            }
        }

        public override void Update(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // Updates that touch only ModifiedOn and/or ModifiedBy are dropped silently.
            if (IsImportantUpdate(this.Columns))
            {
                if (repository.Taxes.ContainsKey(ID))
                {
                    // The reloaded tax is used only as a value source. The cached object is
                    // mutated in place so its identity is kept.
                    Objects.Taxes.Tax tax = dbm.Sales.GetTaxById(repository, ID, DBOption.BY_IDS);
                    if (tax != null)
                    {
                        Objects.Taxes.Tax repositoryTax = repository.Taxes[ID];
                        // Any column other than Name and DisplayAs is ignored. For example,
                        // Columns = [Rate, ModifiedOn] passes the filter above yet changes
                        // nothing.
                        foreach (string column in this.Columns)
                        {
                            switch (column)
                            {
                                case "Name":
                                    action?.Invoke(string.Format("TAX: {0}({1}) Name: ({2}) => ({3})", repositoryTax.Name, repositoryTax.ID, repositoryTax.Name, tax.Name));
                                    repositoryTax.Name = tax.Name;
                                    break;

                                case "DisplayAs":
                                    action?.Invoke(string.Format("TAX: {0}({1}) DisplayAs: ({2}) => ({3})", repositoryTax.Name, repositoryTax.ID, repositoryTax.DisplayAs, tax.DisplayAs));
                                    repositoryTax.DisplayAs = tax.DisplayAs;
                                    break;
                            }
                        }
                    }
                    else action?.Invoke(string.Format("Tax: does not exist ({0}) in database and has not been updated in repository", this.ID));
                }
                else action?.Invoke(string.Format("Tax: does not exist ({0}) in repository and has not been updated in repository", this.ID));
            };
        }
    }
}
