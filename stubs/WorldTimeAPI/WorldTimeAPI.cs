// Stand-in for the WorldTimeAPI script (a worldtimeapi.org client): the time is this machine's clock, and
// nothing is fetched.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace WorldTime
{
	internal class NamespaceMarker { }
}

public class WorldTimeAPI
{
	public static WorldTimeAPI Instance { get; } = new WorldTimeAPI();

	public DateTime GetCurrentDateTime() => DateTime.Now;

	// Takes the date and time of day as written ("2021-04-01T09:30:00.000Z" gives 2021-04-01 09:30:00); any
	// offset is ignored.
	public DateTime ParseDateTime(string datetime)
	{
		string date = Regex.Match(datetime, @"\d{4}-\d{2}-\d{2}").Value;
		string time = Regex.Match(datetime, @"\d{2}:\d{2}:\d{2}").Value;
		return DateTime.Parse($"{date} {time}".Trim(), CultureInfo.InvariantCulture);
	}
}
