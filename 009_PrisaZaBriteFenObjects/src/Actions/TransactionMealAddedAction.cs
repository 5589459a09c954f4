/*
 * Records a meal added to the transaction as a MEALADDED action. It flattens the FlatProductItem
 * into XML attributes and takes its group from the meal.
 */
using System;
using PrisaZa.BriteFen.Objects.Products;
using System.Xml.Linq;
namespace PrisaZa.BriteFen.Objects.Actions
{
	public class TransactionMealAddedAction :TransactionAction
	{
		#region Properties
		public override string Name
		{
			get { return "MEALADDED"; }
		}

		public FlatProductItem Meal { get; set; }

		public override int GroupID
		{
			// Replaces the base 0 with the meal's GroupID, falling back to 0 when no Meal is set,
			// so GroupID and the group_id attribute always agree.
			get => Meal?.GroupID ?? 0;
		}
		#endregion

		#region Public Methods
		public override XElement AsXml()
		{
			// Every meal attribute has an empty-string or 0 fallback, so a null Meal still
			// produces a complete element.
			return new XElement("Action",
				new XAttribute("name", Name),
				new XAttribute("count", Count),
				new XAttribute("order", Order),
				new XAttribute("created_on", ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("value", string.Empty),
				new XAttribute("description", string.Empty),
				new XAttribute("meal", Meal?.Name ?? string.Empty),
				new XAttribute("plu", Meal?.PLU ?? string.Empty),
				new XAttribute("display_as", Meal?.DisplayAs ?? string.Empty),
				new XAttribute("subcategory", Meal?.SubCategory ?? string.Empty),
				new XAttribute("category", Meal?.Category ?? string.Empty),
				new XAttribute("price", Meal?.Price ?? 0),
				new XAttribute("group_id", Meal?.GroupID ?? 0),
				new XAttribute("duration", Duration));
		}

		public override string ToString()
		{
			// Unlike most actions, this text also includes Index and IsParsed.
			return $"[{GetType().Name}: Name={Name}, Count={Count}, Order={Order}, Index={Index}, IsParsed={IsParsed}, ActionDateTime={ActionDateTime.ToString("yyyy-MM-dd HH:mm:ss")}, Meal={Meal}, Transaction={Transaction}]";
		}
		#endregion
	}
}
