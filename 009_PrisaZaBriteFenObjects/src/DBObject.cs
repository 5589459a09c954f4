/*
 * Base entity for stored objects: a numeric ID, a Name and an optional DisplayAs label, both
 * passed through Extensions.RemoveSpecialCharacters on assignment, plus an IsNew flag.
 */
namespace PrisaZa.BriteFen.Objects
{
	public abstract class DBObject
	{
		protected DBObject() { }

		#region Implement Properties
		private string _name;
		public long ID { get; set; }
		public virtual string Name
		{
			get { return _name; }
			set { _name = Extensions.RemoveSpecialCharacters(value); }
		}

		#region Not Mandatory
		private string _displayAs;
		public virtual string DisplayAs
		{
			// An unset or empty label falls back to Name, so DisplayAs equals Name until it is
			// given its own value.
			get { return (string.IsNullOrEmpty(_displayAs) ? Name : _displayAs); }
			set { _displayAs = Extensions.RemoveSpecialCharacters(value); }
		}
		#endregion
		#endregion

		public bool IsNew { get; set; }

		public override string ToString()
		{
			return $"[{GetType().Name}: ID={ID}, Name={Name}, DisplayAs={DisplayAs}, IsNew={IsNew}]";
		}
	}
}
