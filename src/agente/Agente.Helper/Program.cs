/*
 * Clears the stored last-synchronization date from the agent's configuration file, then waits for
 * a key press. The installation folder is read from the machine's uninstall registry entry, trying
 * the 32-bit view before the 64-bit one. The configuration path is built under that folder. If the
 * folder or the file cannot be found, the program prints a message, waits for a key and exits with
 * code 3 or 2 respectively.
 */
using System;
using System.Configuration;
using System.IO;
using Microsoft.Win32;

namespace Agente.Helper
{
    internal class Program
    {
        /// <summary>
        /// Relative to the installation folder; Path.Combine joins the two, so this must not start
        /// with a backslash or it would replace the folder.
        /// </summary>
        private const string CaminhoParcialArquivoConfiguracaoAgente = @"Varejo\NFCeAgente\NFCePACK.AGENTE.CONFIG";
        private const string ChaveDataUltimaSincronizacao = "Venda_DataUltimaSincronizacao";

        private static void Main()
        {
            //Recebe o caminho completo do arquivo de configuração do agente
            string caminhoArquivoConfiguracaoAgente = ObterCaminhoArquivoConfiguracaoAgente();

            System.Configuration.Configuration arquivoConfiguracao = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = caminhoArquivoConfiguracaoAgente }, ConfigurationUserLevel.None);

            Console.WriteLine("Removendo chave com data da última sincronização...");
            arquivoConfiguracao.AppSettings.Settings.Remove(ChaveDataUltimaSincronizacao);
            // Modified mode writes back only what changed, so the rest of the agent's settings
            // stay as they were.
            arquivoConfiguracao.Save(ConfigurationSaveMode.Modified);

            Console.WriteLine("Processo concluído com sucesso!");
            Console.ReadKey();
        }

        private static string ObterCaminhoArquivoConfiguracaoAgente()
        {
            string arquivoConfiguracaoAgente = Path.Combine(CarregarInstalacaoVarejo(), CaminhoParcialArquivoConfiguracaoAgente);

            Console.WriteLine("Localizando arquivo de configuração do agente...");
            if ( !File.Exists(arquivoConfiguracaoAgente) )
            {
                Console.WriteLine("Não foi encontrado arquivo de configuração do agente (NFCePACK.AGENTE.CONFIG).");
                Console.ReadKey();
                // Code 2 means the installation was found but the configuration file was not, as
                // distinct from code 3 below.
                Environment.Exit(2);
            }
            return arquivoConfiguracaoAgente;
        }

        private static string CarregarInstalacaoVarejo()
        {
            Console.WriteLine("Localizando instalação do varejo...");
            // The 64-bit view is queried only when the 32-bit view has no entry.
            string pastaInstalacaoVarejo = CarregarInstalacaoVarejo(RegistryView.Registry32) ?? CarregarInstalacaoVarejo(RegistryView.Registry64);
            if ( pastaInstalacaoVarejo == null )
            {
                Console.WriteLine("Não foi encontrada varejo instalado na máquina.");
                Console.ReadKey();
                Environment.Exit(3);
            }
            return pastaInstalacaoVarejo;
        }

        private static string CarregarInstalacaoVarejo(RegistryView visaoRegistro)
        {
            using ( RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, visaoRegistro) )
            {
                using ( RegistryKey chaveVarejo = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Myrp Varejo") )
                {
                    if ( chaveVarejo == null )
                    {
                        return null;
                    }
                    // InstallLocation may be stored wrapped in quotes, e.g. "C:\App" becomes
                    // C:\App, so Path.Combine receives a plain folder path.
                    return ((string) chaveVarejo.GetValue("InstallLocation")).Replace("\"", "");
                }
            }
        }
    }
}
