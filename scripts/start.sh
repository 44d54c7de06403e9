#!/usr/bin/env bash
# Builds and starts the program with the services it needs on this machine: the SQL Server
# stand-in loaded with stubs/sample.sql, and vsftpd. The FTP and temporary folder settings go into
# the per-user settings file that Mono reads. Stops the services when the program exits.
set -e
cd "$(dirname "$0")/.."
. scripts/services.sh
dotnet build src/TelbeNia.csproj -v q -nologo
EXE=$(pwd)/src/bin/Debug/net48/TelbeNia.exe
iniciar_servicos stubs/sample.sql
trap parar_servicos EXIT

HASH=$(printf '%s' "file://$EXE" | sha1sum | cut -d' ' -f1)
USER_CONFIG="$HOME/.local/share/TelbeNia/TelbeNia.exe_Url_$HASH/user.config"
mkdir -p "$(dirname "$USER_CONFIG")"
cat > "$USER_CONFIG" <<XML
<?xml version="1.0" encoding="utf-8"?>
<configuration>
  <configSections>
    <sectionGroup name="userSettings" type="System.Configuration.UserSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089">
      <section name="TelbeNia.Properties.Settings" type="System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" allowExeDefinition="MachineToLocalUser" requirePermission="false" />
    </sectionGroup>
  </configSections>
  <userSettings>
    <TelbeNia.Properties.Settings>
      <setting name="Endereco_FTP" serializeAs="String"><value>$FTP_URL</value></setting>
      <setting name="Endereco_TMP" serializeAs="String"><value>$RUN_DIR/tmp/</value></setting>
      <setting name="Username_ftp" serializeAs="String"><value>anonymous</value></setting>
      <setting name="Password_ftp" serializeAs="String"><value>anonymous</value></setting>
    </TelbeNia.Properties.Settings>
  </userSettings>
</configuration>
XML

echo "FTP folder: $RUN_DIR/ftp/upload"
if [ -n "$DISPLAY" ]; then
    mono "$EXE"
else
    xvfb-run -a mono "$EXE"
fi
