/*
 * Runs port_tx_rx against a Python process that serves a board on a file named COM3. The hcm_board
 * fixture starts that process once for the test class, and every test in the class shares it. Each
 * test opens the port with find_COM, sends commands, closes with ports_off and compares what came
 * back with what was sent. The process's printed lines collect in a buffer that printed searches,
 * and signal pauses or resumes the process with kill so that a reply can be made late.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

// Starts the board's stand-in (stubs/hcm_board.py) as COM3 in the test's working directory and
// ends it after the run.
public class hcm_board : IDisposable
{
	Process board;
	StringBuilder output = new StringBuilder();

	public hcm_board()
	{
		// The script is found by climbing four directories up from the build output directory, so
		// it relies on that layout.
		string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/hcm_board.py");
		board = new Process();
		board.StartInfo = new ProcessStartInfo("python3", script + " COM3")
		{ UseShellExecute = false, RedirectStandardOutput = true };
		// OutputDataReceived runs on another thread, so both the appends here and the reads in
		// printed lock output.
		board.OutputDataReceived += (o, e) => { lock (output) output.AppendLine(e.Data); };
		board.Start();
		board.BeginOutputReadLine();
		// Waits up to 100 × 50 ms = 5 s for the process to create COM3, and goes on even if the
		// file never appears.
		for (int i = 0; i < 100 && !File.Exists("COM3"); i++) Thread.Sleep(50);
	}

	// true once the board has printed text, waiting up to two seconds for it
	public bool printed(string text)
	{
		// 40 polls 50 ms apart make the two seconds.
		for (int i = 0; i < 40; i++)
		{
			lock (output) if (output.ToString().Contains(text)) return true;
			Thread.Sleep(50);
		}
		return false;
	}

	// sends the board a signal: STOP, CONT or TERM
	public void signal(string name)
	{
		Process.Start("kill", "-" + name + " " + board.Id).WaitForExit();
	}

	public void Dispose()
	{
		// TERM is sent before CONT so that a process a test left stopped still gets TERM and acts
		// on it once resumed.
		signal("TERM");
		signal("CONT");
		board.WaitForExit();
	}
}

public class port_tx_rx_tests : IClassFixture<hcm_board>
{
	hcm_board board;
	port_tx_rx port = new port_tx_rx();

	public port_tx_rx_tests(hcm_board b) { board = b; }

	[Fact]
	public void find_COM_finds_the_board_again_after_ports_off()
	{
		Assert.Equal("COM3", port.find_COM());
		port.ports_off();
		Assert.True(port.command_0x00());
		Assert.Equal("COM3", port.find_COM());
		port.ports_off();
	}

	[Fact]
	public void clock_set_is_read_back_without_sec_and_day()
	{
		time_alarm set = new time_alarm();
		set.hour = 13; set.min = 45; set.sec = 30; set.day = 2;
		set.date = 24; set.mon = 12; set.year = 26;
		time_alarm read = new time_alarm();
		port.find_COM();
		port.command_0x01(set);
		port.command_0xA1(read);
		port.ports_off();
		Assert.Equal(new byte[] { 13, 45, 24, 12, 26 }, new byte[] { read.hour, read.min, read.date, read.mon, read.year });
		Assert.Equal(0, read.sec);
		Assert.Equal(4, read.day);
		// a reply that does not come in time leaves the clock as it was
		port.find_COM();
		// STOP freezes the process so that command_0xA1 gets no reply in time.
		board.signal("STOP");
		Assert.ThrowsAny<TimeoutException>(() => port.command_0xA1(read));
		board.signal("CONT");
		Thread.Sleep(300);
		port.ports_off();
		Assert.Equal(13, read.hour);
	}

	[Fact]
	public void sixteen_alarms_and_length_are_read_back()
	{
		time_alarm set = new time_alarm();
		for (byte u = 0; u < 16; u++)
		{
			// The type cycles 0–7 and the month 1–12; for example, u = 13 gives type 5, hour 13,
			// min 33, date 14 and month 2.
			set.type_al[u] = (byte)(u % 8);
			set.hour_al[u] = u;
			set.min_al[u] = (byte)(u + 20);
			set.date_al[u] = (byte)(u + 1);
			set.mon_al[u] = (byte)(u % 12 + 1);
		}
		set.len_alarm = 45;
		time_alarm read = new time_alarm();
		port.find_COM();
		port.command_0x03(set);
		port.command_0xA3(read);
		port.ports_off();
		Assert.Equal(set.type_al, read.type_al);
		Assert.Equal(set.hour_al, read.hour_al);
		Assert.Equal(set.min_al, read.min_al);
		Assert.Equal(set.date_al, read.date_al);
		Assert.Equal(set.mon_al, read.mon_al);
		Assert.Equal(45, read.len_alarm);
	}

	[Fact]
	public void command_0x02_reaches_the_board()
	{
		port.find_COM();
		port.command_0x02();
		port.ports_off();
		Assert.True(board.printed("0x02 free running OSC mode"));
	}

	[Fact]
	public void port_with_nothing_behind_it_fails_to_open_and_to_answer()
	{
		// The fixture serves only COM3, so no process answers on COM9.
		port.port_name_A = "COM9";
		Assert.True(port.ports_on());
		Assert.True(port.command_0x00());
	}
}
