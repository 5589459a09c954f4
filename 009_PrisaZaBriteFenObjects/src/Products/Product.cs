/*
 * Holds a product's PLU, short and long names, sub category, brand, register model and meal or
 * qualifier flags. The PLU, ShortName and LongName setters store the value after passing it
 * through RemoveSpecialCharacters, so the stored text can differ from what was assigned. Category
 * is not stored but read through SubCategory, so it follows whatever sub category is set and is
 * null while SubCategory is null.
 */
using PrisaZa.BriteFen.Objects.Locations;

namespace PrisaZa.BriteFen.Objects.Products
{
    public class Product : DBObject
    {
        public const string DEFAULT_NAME = "GENERAL";
        public const string DEFAULT_PLU = "UNKNOWN";

        private string _plu;
        public string PLU
        {
            get { return _plu; }
            set { _plu = value.RemoveSpecialCharacters(); }
        }

        private string _shortName;
        public string ShortName
        {
            get { return _shortName; }
            set { _shortName = value.RemoveSpecialCharacters(); }
        }

        private string _longName;
        public string LongName
        {
            get { return _longName; }
            set { _longName = value.RemoveSpecialCharacters(); }
        }

        /// <summary>
        /// There is no setter: to move a product to another category, assign a SubCategory whose
        /// Category is that category.
        /// </summary>
        public ProductCategory Category
        {
            get
            {
                if (SubCategory != null)
                {
                    return SubCategory.Category;
                }
                else
                {
                    return null;
                }
            }
        }

        public ProductSubCategory SubCategory { get; set; }

        public Brand Brand { get; set; }

        public RegisterModel RegisterModel { get; set; }

        public bool IsMealSet { get; set; }

        public bool IsQualifier { get; set; }

        public override string ToString()
        {
            return $"[{this.GetType().Name}: ID={this.ID}, PLU={this.PLU}, Name={this.Name}, IsMealSet={this.IsMealSet}, IsQualifier={this.IsQualifier}, IsNew={this.IsNew}, SubCategory={this.SubCategory}, Brand={this.Brand}, RegisterModel={this.RegisterModel}]";
        }
    }
}
