using System;

namespace LogManager
{
	/// <summary>
	/// Level of a LogMessage. The values are bit flags: LogBook.Levels is the OR of the levels a
	/// logbook captures (255 captures them all). They follow the order of the image keys
	/// INF, WAR, ERR, ACK and ASK.
	/// </summary>
	[Serializable()]
	[Flags]
	public enum ErrorLevel
	{
		Info = 1,
		Warning = 2,
		Error = 4,
		Confirmation = 8,
		Question = 16
	}
	
	/// <summary>
	/// Format of a logbook file: a .log file is Text, anything else Xml.
	/// </summary>
	[Serializable()]
	public enum FileFormat
	{
		Text,
		Xml
	}
}
