#!/usr/bin/env python3
# Stand-in for the HCM clock board, a device this machine lacks. It opens a pseudo-terminal,
# links the name given (COM3, say) to it in the working directory, and answers the frames that
# port_tx_rx sends until it is ended; then it removes its link. It keeps what it was last given
# and does not tick. It sends each reply's header at once and its data a moment later.
import os, signal, sys, time, tty

TX, RX = 0x32, 0x45  # frame headers: '2' from the computer, 'E' from the board

link = sys.argv[1]
master, slave = os.openpty()
tty.setraw(slave)
os.symlink(os.ttyname(slave), link)
signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
print("hcm_board: stand-in for the HCM clock board on", os.ttyname(slave), "as", link, flush=True)

clock = bytes(5)  # hour, min, date, mon, year
alarms = bytes(81)  # 16 alarms of type, hour, min, date, mon, then the alarm length


def answer(frame):
    global clock, alarms
    command, data = frame[2], frame[3:]
    if command == 0x00:
        print("0x00 compatibility", flush=True)
    elif command == 0x01:
        clock = data[0:2] + data[4:7]
        print("0x01 set clock", list(data), flush=True)
    elif command == 0x02:
        print("0x02 free running OSC mode", flush=True)
    elif command == 0x03:
        alarms = data
        print("0x03 set alarms", list(data), flush=True)
    elif command == 0xA1:
        data = clock
        print("0xA1 read clock", list(data), flush=True)
    elif command == 0xA3:
        data = alarms
        print("0xA3 read alarms", list(data), flush=True)
    else:
        print("unknown command", hex(command), flush=True)
        return
    os.write(master, bytes([RX, 3 + len(data), command]))
    time.sleep(0.1)
    os.write(master, data)


try:
    buf = b""
    while True:
        buf += os.read(master, 256)
        while buf and buf[0] != TX:
            buf = buf[1:]
        while len(buf) >= 3 and buf[0] == TX and len(buf) >= buf[1]:
            answer(buf[:buf[1]])
            buf = buf[buf[1]:]
finally:
    os.unlink(link)
