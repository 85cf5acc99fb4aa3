using System.Windows.Forms;

public class time_alarm

{
  public byte hour = 0;
  public byte min = 0;
  public byte sec = 0;
  
  /// <summary>
  /// Defaults are sent as-is if the caller sets nothing; values are raw bytes with no range check
  /// here.
  /// </summary>
  public byte day = 4;
  public byte date = 1;
  public byte mon = 1;
  public byte year = 9;
  
  
  /// <summary>
  /// Each alarm array has sixteen entries, matching the sixteen five-byte slots in commands 0x03
  /// and 0xA3.
  /// </summary>
  public byte[] type_al = new byte[16];     		// type_al   - тип сигнала будильника
  // тип будильника
    // 0 - waveoff
    // 1 - 01:01 ...
    // 2 - 02:02 ...
    // 3 - 03:03 ...
    // 4 - 04:04 ...
    // 5 - 30sec
    // 6 - 45sec
    // 7 - 60sec
  public byte[] hour_al = new byte[16];     	// hour_al   - часы
  public byte[] min_al = new byte[16];      	// min_al    - минуты
  public byte[] date_al = new byte[16];     	// date_al  - день месяца
  public byte[] mon_al = new byte[16];      	// mon_al   - месяца
  
  /// <summary>
  /// Sent as the last byte of command 0x03 and overwritten by command 0xA3.
  /// </summary>
  public byte len_alarm = 60;
  
  public time_alarm() { }
}
