using System.Text;

namespace TclCommand
{
	/// <summary>
	/// The engine a command goes to: the slicing engine (Insight), the printer administration
	/// client (CLIENT) or the printer communication and queue engine (PRINTER).
	/// </summary>
	public enum Destination
	{
		Insight,
		CLIENT,
		PRINTER,

		// The spelling the main window uses.
		INSIGHT = Insight
	}

	/// <summary>
	/// Runs one Tcl command in the engine named by its destination when it is constructed; the
	/// engine's reply replaces the text of the result builder.
	/// </summary>
	public class Command
	{
		/// <summary>
		/// Replies (error texts included) are given at least this much room.
		/// </summary>
		private const int MinReplyCapacity = 1024;

		public Command(Destination dest, string cmd, StringBuilder cmdresult)
		{
			if (cmdresult != null && cmdresult.Capacity < MinReplyCapacity)
			{
				cmdresult.Capacity = MinReplyCapacity;
			}
			int capacity = (cmdresult != null) ? cmdresult.Capacity : 0;

			switch (dest)
			{
				case Destination.CLIENT:
					Module1.doAdminCmd(cmd, cmdresult, capacity);
					break;
				case Destination.PRINTER:
					Module1.doSpdqCmd(cmd, cmdresult, capacity);
					break;
				default:
					Module1.doInsightCmd(cmd, cmdresult, capacity);
					break;
			}
		}
	}
}
