PRELOAD = LD_PRELOAD=$(CURDIR)/stubs/pty_serial.so
BOARD = python3 $(CURDIR)/stubs/hcm_board.py COM3

stubs/pty_serial.so: stubs/pty_serial.c
	gcc -shared -fPIC -o $@ $< -ldl

# builds and runs the tests with the stand-in UART preloaded
test: stubs/pty_serial.so
	dotnet build tests
	$(PRELOAD) dotnet test tests --no-build

# runs the example against the board's stand-in, then ends the board
example: stubs/pty_serial.so
	dotnet build example
	cd example/bin/Debug/net48 && { $(BOARD) & \
	  for i in $$(seq 50); do [ -e COM3 ] && break; sleep 0.1; done; \
	  $(PRELOAD) mono example.exe; status=$$?; kill $$!; wait; exit $$status; }

.PHONY: test example
