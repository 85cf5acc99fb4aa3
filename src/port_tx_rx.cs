using System.Windows.Forms;

public class port_tx_rx
{
	public static byte titolo_tx = 0x32; // '2' - titolo stringa Tx;
	public static byte titolo_rx = 0x45; // 'E' - titolo stringa Rx;
	
	public string port_name_A;
	string[] COMs = new string[16] ;
	System.IO.Ports.SerialPort port_A = new System.IO.Ports.SerialPort();

	public port_tx_rx() { }
	
	public bool ports_on()
	{
		port_A.PortName = port_name_A ;
		port_A.ReadTimeout = 500;
		port_A.Parity = System.IO.Ports.Parity.Even;
		port_A.StopBits = System.IO.Ports.StopBits.One;
		port_A.BaudRate =  37500;
    	try { port_A.Open();
        	// Open failure is reported as true, so true means the port could not be opened;
        	// callers treat true as failure.
        	return false;
    	} catch { return true;}   
	}

	  // отключение портов ============================================  
    public void ports_off()
    {
    	// Any exception during cleanup is swallowed so that closing an unopened or already
    	// disposed port is harmless.
    	try {
              port_A.DiscardInBuffer();
              port_A.DiscardOutBuffer();
              port_A.Dispose();
              port_A.Close();}
	   	catch {};
    }

  // поиск ком порта =============================================================
    public string find_COM()
    {
      bool b_prob;
      string s = "";
      
      COMs[0] = "COM1" ;

      COMs[1] = "COM2" ;
      COMs[2] = "COM3" ;
      COMs[3] = "COM4" ;
      COMs[4] = "COM5" ;
      COMs[5] = "COM6" ;
      COMs[6] = "COM7" ;
      COMs[7] = "COM8" ;
      COMs[8] = "COM9" ;
      COMs[9] = "COM10" ;
      COMs[10] = "COM11" ;
      COMs[11] = "COM12" ;
      COMs[12] = "COM13" ;
      COMs[13] = "COM14" ;
      COMs[14] = "COM15" ;
      COMs[15] = "COM16" ;

      // Ports are tried in order COM1 to COM16; the first one that answers the compatibility
      // command wins, and an empty string is returned if none does.
      for (ushort u = 0 ; u < 16 ; u++)
      {
      	b_prob = false;
        port_name_A = COMs[u];
        try
        {
            // Closing first releases whatever port the previous iteration left open.
            ports_off();
            ports_on();
            b_prob = command_0x00();
            // A port that answered wrongly is closed, but the port that answered correctly stays
            // open for later commands.
            if (b_prob) ports_off();
        } catch { b_prob = true; }
        if (!b_prob) { s = COMs[u]; break ;}
       }
      return s;
    }
    
    // команда 0x00 - совместимость приборов ==================================
    public bool command_0x00()
    {
      bool b_prob = false;
      byte[] mas_tx = new byte[3];
      byte[] mas_rx = new byte[3];

      // сообщение Tx
      mas_tx[0] = titolo_tx ;
      mas_tx[1] = 3;
      mas_tx[2] = 0;
      // A port that fails or does not answer in time is no board either.
      try { mas_rx = tx_rx_data(mas_tx , 3); } catch { return true; }
      // Any mismatch in the three echoed bytes marks the device as incompatible; the reply must be
      // header 'E', length 3, command 0.
      if (mas_rx[0] != titolo_rx) b_prob = true;
      if (mas_rx[1] != 3) b_prob = true;
      if (mas_rx[2] != 0) b_prob = true ;
      return b_prob;
    }
    // конец команда 0x00 =======================================================


    // команда 0x01 - установка времени и даты в HCM ==============
    public void command_0x01(time_alarm ta)
    {
      byte[] mas_tx = new byte[10];

      // сообщение Tx
      mas_tx[0] = titolo_tx ;
      // Byte 1 is the total frame length, and tx_rx_data uses it as the number of bytes to send.
      mas_tx[1] = 10;
      mas_tx[2] = 1;
      mas_tx[3] = ta.hour ;
      mas_tx[4] = ta.min ;
      mas_tx[5] = ta.sec ;
      mas_tx[6] = ta.day ;
      mas_tx[7] = ta.date ;
      mas_tx[8] = ta.mon ;
      mas_tx[9] = ta.year ;
      
      tx_rx_data(mas_tx , 10);
    }
    // конец команда 0x01 ==================================================

    // команда 0x02 - порт-режим  Free running OSC ==============
    public void command_0x02()
    {
      byte[] mas_tx = new byte[3];

      // сообщение Tx
      mas_tx[0] = titolo_tx ;
      mas_tx[1] = 3;
      mas_tx[2] = 2;
      
      tx_rx_data(mas_tx , 3);
      
    }
    // конец команда 0x02 ==================================================

    // команда 0x03 - установка будильника ==============
    public void command_0x03(time_alarm ta)
    {
      byte[] mas_tx = new byte[84];

      // сообщение Tx
      mas_tx[0] = titolo_tx ;
      mas_tx[1] = 84;
      mas_tx[2] = 3;
      for (ushort u = 0 ; u < 16 ; u++)
      {
        // Each of the sixteen alarms takes five bytes starting at offset 3, so alarm 15 ends at
        // 15*5+7 = 82 and the duration fills byte 83.
        mas_tx[u * 5 + 3  ] = ta.type_al[u];
        mas_tx[u * 5 + 4  ] = ta.hour_al[u];
        mas_tx[u * 5 + 5  ] = ta.min_al[u];
        mas_tx[u * 5 + 6  ] = ta.date_al[u];
        mas_tx[u * 5 + 7  ] = ta.mon_al[u];
      }
      mas_tx[83] = ta.len_alarm;
      tx_rx_data(mas_tx , 84);
    }
    // конец команда 0x03 ==================================================

    // команда 0xA1 - ЧИТАЕМ ВРЕМЯ И ДАТУ ИЗ HCM ==============
    public time_alarm command_0xA1(time_alarm ta)
    {
      byte[] mas_tx = new byte[3];
      byte[] mas_rx = new byte[8];

      // сообщение Tx
      mas_tx[0] = titolo_tx ;
      mas_tx[1] = 3;
      mas_tx[2] = 0xA1;
      
      // The request is three bytes but the reply is expected to be eight: header, length, command,
      // then five time fields.
      mas_rx = tx_rx_data(mas_tx , 8);
      
	  // The reply carries no seconds or weekday, so those fields of ta keep their previous values.
	  ta.hour = mas_rx[3];
	  ta.min = mas_rx[4];
	  ta.date = mas_rx[5];
	  ta.mon = mas_rx[6];
	  ta.year = mas_rx[7];
      return ta;
    }
    // конец команда 0xA1 ===============================
	// команда 0xA3 - ЧИТАЕМ ВРЕМЯ БУДИЛЬНИКА ИЗ HCM ==============
    public time_alarm command_0xA3(time_alarm ta)
    {
      byte[] mas_tx = new byte[3];
      byte[] mas_rx = new byte[84];

      // сообщение Tx или Rx
      mas_tx[0] = titolo_tx ;
      mas_tx[1] = 3;
      mas_tx[2] = 0xA3;
      
      mas_rx = tx_rx_data(mas_tx , 84);
      
 	  for (ushort u = 0 ; u < 16 ; u++)
      {
	      ta.type_al[u]= mas_rx[u * 5 + 3];
	      ta.hour_al[u] = mas_rx[u * 5 + 4];
          ta.min_al[u] = mas_rx[u * 5 + 5];
          ta.date_al[u] = mas_rx[u * 5 + 6];
          ta.mon_al[u] = mas_rx[u * 5 + 7];
       }
       ta.len_alarm = mas_rx[83];
   
      return ta;
    }
    // конец команда 0xA3 ======================================================


  

    // передача и прием данных в порты ---------------------------------------
    private byte[] tx_rx_data(byte[] mas_tx , ushort size_rx)
    {
   	  uint i;
      byte nbyte_tx = 0 ;
      byte[] mas_rx = new byte[size_rx] ;

      nbyte_tx = mas_tx[1];
      
      // A failed write, a port error or a timeout goes to the caller.
      port_A.DiscardOutBuffer();
      port_A.DiscardInBuffer();
      port_A.Write(mas_tx, 0, nbyte_tx); // Перед передачей вывести из каждого порта все данные 


      // This busy loop is bounded only by iteration count, not time, so the wait length depends
      // on CPU speed; each Read then blocks up to the 500 ms timeout.
      for (i = 0; i < 8191; i++)
       {
        if (port_A.BytesToRead >= size_rx) break;
       }
      
      // Read returns only the bytes already received, so it is repeated until the whole reply has come.
      for (int n = 0; n < size_rx; ) n += port_A.Read(mas_rx, n, size_rx - n);
   	  return mas_rx;
    }
    // конец передача и прием данных в порты ----------------------------------
}
