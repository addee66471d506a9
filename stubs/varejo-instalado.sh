#!/bin/sh
# Stand-in for an installed Myrp Varejo (not part of the program): writes, under PASTA,
# the uninstall registry entry in Mono's registry store (PASTA/registro) and the NFC-e
# agent's config file, under its literal Windows name.
# Usage: sh stubs/varejo-instalado.sh PASTA
set -e
pasta=$1
chave="$pasta/registro/LocalMachine/software/microsoft/windows/currentversion/uninstall/myrp varejo"
mkdir -p "$chave"
cat > "$chave/values.xml" <<XML
<values><value name="InstallLocation" type="string">"$pasta"</value></values>
XML
cat > "$pasta/"'Varejo\NFCeAgente\NFCePACK.AGENTE.CONFIG' <<XML
<configuration>
  <appSettings>
    <add key="Venda_DataUltimaSincronizacao" value="2026-12-01 08:00:00" />
    <add key="Loja_Codigo" value="1" />
  </appSettings>
</configuration>
XML
