# Builds the program and its tests, then runs the tests under Mono on a virtual display.
XUNIT = $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
# Lets Mono's SerialPort open the radio stand-in's pseudo-terminal (see stubs/radio.py).
SHIM = /tmp/serialshim.so
# These machines have no sound card: a beep would leave Mono's player spinning, so ALSA is given a null device.
export ALSA_CONFIG_PATH = $(CURDIR)/stubs/asound.conf

build:
	dotnet build src/ZalleDor.csproj
	dotnet build tests/ZalleDor.Tests/ZalleDor.Tests.csproj

test: build
	python3 stubs/radio.py --shim $(SHIM)
	cd tests/ZalleDor.Tests/bin/Debug/net48 && LD_PRELOAD=$(SHIM) HOME=$$(mktemp -d) MONO_IOMAP=all xvfb-run -a -s "-screen 0 1920x1080x24" mono $(XUNIT) ZalleDor.Tests.dll -parallel none -noshadow

run: build
	MONO_IOMAP=all xvfb-run -a -s "-screen 0 1920x1080x24" mono src/bin/Debug/net48/ZalleDor.exe

.PHONY: build test run
