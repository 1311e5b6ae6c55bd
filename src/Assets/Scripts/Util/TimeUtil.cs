/*
 * Turns server timestamps into the seconds between two of them; a string that does not match the
 * format throws FormatException.
 */
using System;
using System.Globalization;

// server dates are "yyyyMMddHHmmss"
public static class TimeUtil {
	private const string DATE_FORMAT = "yyyyMMddHHmmss";

	private static DateTime ToDate(string date) {
		return DateTime.ParseExact(date, DATE_FORMAT, CultureInfo.InvariantCulture);
	}

	// seconds from 'from' to 'to'
	public static double GetRecordTime(string from, string to) {
		return (ToDate(to) - ToDate(from)).TotalSeconds;
	}

	public static float GetRemainTime(string now, string end) {
		// Negative once now is past end.
		return (float)GetRecordTime(now, end);
	}
}
