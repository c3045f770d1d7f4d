# Builds the plug-in, the stand-in HMI and the tests, and runs them under Wine in the project's own prefix .wine/
export WINEPREFIX := $(CURDIR)/.wine
export WINEDEBUG := -all
BIN := bin/Debug/net10.0-windows
TESTS := tests/SetupServices.Tests

.PHONY: test run

test: .wine/made
	dotnet build $(TESTS)/SetupServices.Tests.csproj
	timeout 300 wine $(TESTS)/$(BIN)/SetupServices.Tests.exe

run: .wine/made
	dotnet build src/SetupServices.csproj
	wine stubs/Hmi/$(BIN)/Hmi.exe src/$(BIN)/SetupServices.dll

# The prefix: D: a CD-ROM and E: a removable drive, each a folder under .wine/drives
.wine/made:
	wineboot -i
	mkdir -p .wine/drives/d .wine/drives/e
	ln -sfn ../drives/d .wine/dosdevices/d:
	ln -sfn ../drives/e .wine/dosdevices/e:
	wine reg add 'HKLM\Software\Wine\Drives' /v d: /d cdrom /f
	wine reg add 'HKLM\Software\Wine\Drives' /v e: /d floppy /f
	touch ".wine/drive_c/ProgramData/Microsoft/Windows/Start Menu/Programs/StartUp/desktop.ini"
	wineserver -w
	touch $@
