/*
 * Applies one database change notification for a product row to the repository's Products
 * dictionary, keyed by ID. It follows the same pattern as the payment, tax and register changes.
 * Delete drops the cached entry. Insert loads the row through the sales context only when it is
 * not cached. Update reloads the row and copies selected fields onto the cached object. Every
 * branch, including the ones where the ID is missing from the repository or the database, ends in
 * a text message to the optional callback rather than in a change.
 */
using System;

using PrisaZa.BriteFen.Objects;

namespace PrisaZa.BriteFen.Database.Notifications
{
    public class ChangeProduct : DBChange
    {
        public override void Delete(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // The product is read before removal so its Name can still go into the message. An
            // unknown ID produces only the "does not exist" message.
            if (repository.Products.ContainsKey(ID))
            {
                Objects.Products.Product product = repository.Products[ID];
                repository.Products.Remove(ID);

                action?.Invoke(string.Format("PRODUCT: {0}({1}) has been removed from repository", product.Name, product.ID));
            }
            else action?.Invoke(string.Format("PRODUCT: does not exist ({0}) in repository and has not been removed from repository", this.ID));
        }

        public override void Insert(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // An existing cache entry is kept and only reported, which also keeps Add below from
            // meeting a duplicate key.
            if (!repository.Products.ContainsKey(ID))
            {
                // A null result leaves the Products dictionary untouched and is reported as absent
                // from the database.
                Objects.Products.Product product = dbm.Sales.GetProductById(repository, ID, DBOption.BY_IDS);
                if (product != null)
                {
                    repository.Products.Add(product.ID, product);
                    action?.Invoke(string.Format("PRODUCT: {0}({1}) has been inserted into repository.", product.Name, product.ID));
                }
                else action?.Invoke(string.Format("PRODUCT: does not exist ({0}) in database and has not been inserted into repository.", this.ID));
            }
            else
            {
                Objects.Products.Product product = repository.Products[ID];
                action?.Invoke(string.Format("PRODUCT: {0}({1}) has already been loaded into repository.", product.Name, product.ID));
            }
        }

        public override void Update(Action<string> action, DbContextsManager dbm, Repository repository)
        {
            // Updates that touch only ModifiedOn and/or ModifiedBy are ignored with no message.
            if (IsImportantUpdate(this.Columns))
            {
                if (repository.Products.ContainsKey(ID))
                {
                    // The reloaded product is used only as a value source. The object already in
                    // the repository is the one that gets modified, so references to it stay
                    // valid.
                    Objects.Products.Product product = dbm.Sales.GetProductById(repository, ID, DBOption.BY_IDS);
                    if (product != null)
                    {
                        Objects.Products.Product repositoryProduct = repository.Products[ID];
                        // Only the listed column names have an effect. For example, Columns =
                        // [Name, Price] updates Name alone and silently skips Price.
                        foreach (string column in this.Columns)
                        {
                            switch (column)
                            {
                                case "Name":
                                    action?.Invoke(string.Format("PRODUCT: {0}({1}) Name: ({2}) => ({3})", repositoryProduct.Name, repositoryProduct.ID, repositoryProduct.Name, product.Name));
                                    repositoryProduct.Name = product.Name;
                                    break;

                                case "DisplayAs":
                                    action?.Invoke(string.Format("PRODUCT: {0}({1}) DisplayAs: ({2}) => ({3})", repositoryProduct.Name, repositoryProduct.ID, repositoryProduct.DisplayAs, product.DisplayAs));
                                    repositoryProduct.DisplayAs = product.DisplayAs;
                                    break;

                                // The IsModifier column is mirrored into the IsQualifier property,
                                // and the message labels it IsQualifier.
                                case "IsModifier":
                                    action?.Invoke(string.Format("PRODUCT: {0}({1}) IsQualifier: ({2}) => ({3})", repositoryProduct.Name, repositoryProduct.ID, repositoryProduct.IsQualifier, product.IsQualifier));
                                    repositoryProduct.IsQualifier = product.IsQualifier;
                                    break;

                                // A SubcategoryID change replaces the SubCategory reference, while
                                // the message shows the Category names of the cached and reloaded
                                // products.
                                case "SubcategoryID":
                                    action?.Invoke(string.Format("PRODUCT: {0}({1}) Category: ({2}) => ({3})", repositoryProduct.Name, repositoryProduct.ID, repositoryProduct.Category.Name, product.Category.Name));
                                    repositoryProduct.SubCategory = product.SubCategory;
                                    break;
                            }
                        }
                    }
                    else action?.Invoke(string.Format("PRODUCT: does not exist ({0}) in database and has not been updated in repository", this.ID));
                }
                else action?.Invoke(string.Format("PRODUCT: does not exist ({0}) in repository and has not been updated in repository", this.ID));
            }
        }
    }
}
