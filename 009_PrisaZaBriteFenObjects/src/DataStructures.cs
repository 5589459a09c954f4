/*
 * Holds a small type switch and two XML-ready value holders. A Switch wraps a Type, and chained
 * Case<T> calls run the first matching action, then pass null along so that later Case and Default
 * calls do nothing. TOConfig and TimeInfo each render their values as one XElement with fixed
 * attribute names.
 */
namespace PrisaZa.BriteFen.Objects
{
	using System;
	using System.Xml.Linq;

	public class Switch
	{
		public Switch(Type t)
		{
			Type = t;
		}
		public Type Type { get; }
	}

	public static class SwitchExtensions
	{
		/// <summary>
		/// Matches only the exact type, so a subclass of T does not match. Example: new
		/// Switch(typeof(Tax)).Case&lt;DBObject&gt;(a).Case&lt;Tax&gt;(b).Default(c) runs b only.
		/// </summary>
		public static Switch Case<T>(this Switch s, Action<Type> a) where T : class
		{
			return s == null
				? null
				: Case<T>(s, o => (s.Type == typeof(T)), a, false);
		}

		/// <summary>
		/// When the condition holds, runs the action and ends the chain by returning null unless
		/// fallThrough is set. A miss returns the same Switch so the next case can try.
		/// </summary>
		private static Switch Case<T>(this Switch s, Func<Type, bool> c, Action<Type> a, bool fallThrough) where T : class
		{
			if (c(s.Type))
			{
				a(s.Type);
				return fallThrough
					? s
					: null;
			}
			return s;
		}

		/// <summary>
		/// Acts as the catch-all: its condition is always true, so it runs whenever no earlier case
		/// matched.
		/// </summary>
		public static void Default(this Switch s, Action<Type> a)
		{
			s?.Case<Object>((o) => true, a, false);
		}
	}

	public class TOConfig
	{
		public TOConfig(bool localLiveTextOverlay, bool localHistoricalTextOverlay)
		{
			LocalLiveTextOverlay = localLiveTextOverlay;
			LocalHistoricalLiveTextOverlay = localHistoricalTextOverlay;
		}

		public bool LocalLiveTextOverlay { get; set; }
		public bool LocalHistoricalLiveTextOverlay { get; set; }
		
		public XElement AsXml()
			=> new XElement("TOConfig",
				new XAttribute("LocalLiveTOEnabled", LocalLiveTextOverlay),
				new XAttribute("LocalHistoricalTOEnabled", LocalHistoricalLiveTextOverlay));
		
		public override string ToString()
		{
			return $"[{GetType().Name}: LocalLiveTOEnabled={LocalLiveTextOverlay}, LocalHistoricalTOEnabled={LocalHistoricalLiveTextOverlay}]";
		}
	}

	public class TimeInfo
    {
		public TimeInfo()
        {
        }

		public TimeInfo(DateTime localTime, DateTime utcTime, long utc)
        {
			Utc = utc;
			UtcTime = utcTime;
			LocalTime = localTime;
        }

		public DateTime LocalTime { get; set; }
		public DateTime UtcTime { get; set; }
		public long Utc { get; set; }

        public bool IsDaylightSaving => TimeZoneInfo.Local.IsDaylightSavingTime(LocalTime);

		/// <summary>
		/// is_daylight is written as 1 or 0, and both times use a 24-hour format without fractions
		/// of a second.
		/// </summary>
		public XElement AsXml()
			=> new XElement("Time",
				new XAttribute("local_time", LocalTime.ToString("yyyy-MM-dd HH:mm:ss")),
				new XAttribute("utc_time", UtcTime.ToString("yyyy-MM-dd HH:mm:ss")),
                new XAttribute("utc", Utc),
                new XAttribute("is_daylight", Convert.ToInt32(IsDaylightSaving)));

		public override string ToString()
			=> $"[{GetType().Name}: LocalTime={LocalTime}, UtcTime={UtcTime}, Utc={Utc}, IsDaylightSaving={IsDaylightSaving}]";
    }
}
