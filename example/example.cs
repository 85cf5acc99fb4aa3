using System;

// Finds the board, sets its clock from the computer's and one alarm, reads both back, switches
// the board to free-running OSC mode and closes the port.
public class example
{
	public static int Main()
	{
		port_tx_rx port = new port_tx_rx();
		string com = port.find_COM();
		if (com == "") { Console.WriteLine("no board found on COM1 to COM16"); return 0; }
		Console.WriteLine("board found on " + com);

		DateTime now = DateTime.Now;
		time_alarm ta = new time_alarm();
		ta.hour = (byte)now.Hour; ta.min = (byte)now.Minute; ta.sec = (byte)now.Second;
		ta.day = (byte)now.DayOfWeek;
		ta.date = (byte)now.Day; ta.mon = (byte)now.Month; ta.year = (byte)(now.Year % 100);
		port.command_0x01(ta);

		ta.type_al[0] = 1; ta.hour_al[0] = 7; ta.min_al[0] = 30;
		ta.date_al[0] = ta.date; ta.mon_al[0] = ta.mon;
		port.command_0x03(ta);

		time_alarm read = port.command_0xA3(port.command_0xA1(new time_alarm()));
		Console.WriteLine("clock: {0:00}:{1:00} {2:00}.{3:00}.{4:00}", read.hour, read.min, read.date, read.mon, read.year);
		Console.WriteLine("alarm 0: type {0} at {1:00}:{2:00} on {3:00}.{4:00}, length {5}", read.type_al[0],
			read.hour_al[0], read.min_al[0], read.date_al[0], read.mon_al[0], read.len_alarm);

		port.command_0x02();
		Console.WriteLine("free-running OSC mode set");
		port.ports_off();
		return 0;
	}
}
