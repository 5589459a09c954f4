/*
 * In-memory catalogue of loaded entities: one ConcurrentSortedList keyed by long for each kind,
 * plus a language dictionary store. The constructor creates every list empty. The list properties
 * have only getters, so they are never null or replaced, and callers fill and read them directly.
 * Controllers are not held in a list of their own; they are gathered from the locations on each
 * read. ClearAll empties everything in place, so references to the lists held elsewhere stay
 * valid.
 */
namespace PrisaZa.BriteFen.Objects
{
	using EZ360Parser.Objects.Dictionaries;
	using PrisaZa.BriteFen.Objects.Actions;
	using PrisaZa.BriteFen.Objects.Discounts;
	using PrisaZa.BriteFen.Objects.Dictionaries;
	using PrisaZa.BriteFen.Objects.Locations;
	using PrisaZa.BriteFen.Objects.Payments;
	using PrisaZa.BriteFen.Objects.Products;
	using PrisaZa.BriteFen.Objects.Reports;
	using PrisaZa.BriteFen.Objects.Tables;
	using PrisaZa.BriteFen.Objects.Taxes;
	using System.Collections.Generic;
	using System.Linq;

	public class Repository
	{
		public Repository()
		{
			Brands = new ConcurrentSortedList<long, Brand>();
			RegisterModels = new ConcurrentSortedList<long, RegisterModel>();
			SensorModels = new ConcurrentSortedList<long, SensorModel>();
			ControllerModels = new ConcurrentSortedList<long, ControllerModel>();
			Locations = new ConcurrentSortedList<long, Location>();

			ProductCategories = new ConcurrentSortedList<long, ProductCategory>();
			ProductSubcategories = new ConcurrentSortedList<long, ProductSubCategory>();
			Products = new ConcurrentSortedList<long, Product>();

			DiscountCategories = new ConcurrentSortedList<long, DiscountCategory>();
			Discounts = new ConcurrentSortedList<long, Discount>();

			PaymentCategories = new ConcurrentSortedList<long, PaymentCategory>();
			Payments = new ConcurrentSortedList<long, Payment>();

			Taxes = new ConcurrentSortedList<long, Tax>();

			Actions = new ConcurrentSortedList<long, TransactionAction>();

			ReportTypes = new ConcurrentSortedList<long, ReportType>();

			DictionaryStorage = new LanguageDictionaryStorage();

			Registers = new ConcurrentSortedList<long, Register>();
			Sensors = new ConcurrentSortedList<long, Sensor>();
			Employees = new ConcurrentSortedList<long, Employee>();
			Managers = new ConcurrentSortedList<long, Manager>();
			Tables = new ConcurrentSortedList<long, Table>();
            Cameras = new ConcurrentSortedList<long, Camera>();
		}

		public ConcurrentSortedList<long, Brand> Brands { get; }
		public ConcurrentSortedList<long, RegisterModel> RegisterModels { get; }
		public ConcurrentSortedList<long, SensorModel> SensorModels { get; }
		public ConcurrentSortedList<long, ControllerModel> ControllerModels { get; }
		public ConcurrentSortedList<long, Location> Locations { get; }
		public ConcurrentSortedList<long, Register> Registers { get; }
		public ConcurrentSortedList<long, Sensor> Sensors { get; }
		public ConcurrentSortedList<long, Employee> Employees { get; }
		public ConcurrentSortedList<long, Manager> Managers { get; }
		/// <summary>
		/// Built afresh on each enumeration by flattening every location's Controllers. It
		/// therefore follows the current Locations list, is never cleared separately, and is
		/// emptied by Locations.Clear().
		/// </summary>
		public IEnumerable<Controller> Controllers => Locations
			.SelectMany(l => l.Value.Controllers);

		public ConcurrentSortedList<long, ProductCategory> ProductCategories { get; }
		public ConcurrentSortedList<long, ProductSubCategory> ProductSubcategories { get; }
		public ConcurrentSortedList<long, Product> Products { get; }

		public ConcurrentSortedList<long, DiscountCategory> DiscountCategories { get; }
		public ConcurrentSortedList<long, Discount> Discounts { get; }

		public ConcurrentSortedList<long, PaymentCategory> PaymentCategories { get; }
		public ConcurrentSortedList<long, Payment> Payments { get; }

		public ConcurrentSortedList<long, Tax> Taxes { get; }

		public ConcurrentSortedList<long, TransactionAction> Actions { get; }

		public ConcurrentSortedList<long, ReportType> ReportTypes { get; }

		public ConcurrentSortedList<long, Table> Tables { get; }

        public ConcurrentSortedList<long, Camera> Cameras { get; }

        /// <summary>
        /// Settable, unlike the lists. ClearAll clears whichever storage is assigned at that
        /// moment, and a null assignment would make ClearAll throw.
        /// </summary>
        public ILanguageDictionaryStorage DictionaryStorage { get; set; }

		/// <summary>
		/// Clears each list in turn rather than replacing it. The lists are not cleared as one
		/// step, so a reader running at the same time may see some lists emptied and others not.
		/// </summary>
		public void ClearAll()
		{
			Brands.Clear();
			RegisterModels.Clear();
			ControllerModels.Clear();
			SensorModels.Clear();
			Locations.Clear();

			ProductCategories.Clear();
			ProductSubcategories.Clear();
			Products.Clear();

			DiscountCategories.Clear();
			Discounts.Clear();

			PaymentCategories.Clear();
			Payments.Clear();

			Taxes.Clear();

			Actions.Clear();

			ReportTypes.Clear();

			DictionaryStorage.ClearAll();

			Registers.Clear();
			Sensors.Clear();
			Employees.Clear();
			Managers.Clear();
			Tables.Clear();
			Cameras.Clear();
		}
		/// <summary>
		/// Reports only a subset of the counts: brands, locations and tables appear, but sensors,
		/// managers, cameras and the model lists do not.
		/// </summary>
		public override string ToString()
		{
			return $"[Repository: Brands={Brands.Count}, Locations={Locations.Count}, Registers={Registers.Count()}, Employees={Employees.Count()}, ProductCategories={ProductCategories.Count}, ProductSubcategories={ProductSubcategories.Count}, Products={Products.Count()}, DiscountCategories={DiscountCategories.Count}, Discounts={Discounts.Count}, PaymentCategories={PaymentCategories.Count}, Payments={Payments.Count}, Taxes={Taxes.Count}, Actions={Actions.Count}, ReportTypes={ReportTypes.Count}, Tables={Tables.Count}";
		}
	}
}
