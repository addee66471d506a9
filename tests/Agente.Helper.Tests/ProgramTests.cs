/*
 * Integration tests that run Agente.Helper.exe under mono as a child process against a temporary
 * folder, which varejo-instalado.sh may prepare first. Each test checks the exit code, and the
 * first also checks the console output and the configuration file left behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Agente.Helper.Tests
{
    public class ProgramTests
    {
        private static readonly string PastaTestes = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// A new GUID folder per instance; xUnit builds a fresh class instance for each Fact, so
        /// tests share no files.
        /// </summary>
        private readonly string pasta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private string ArquivoConfiguracao => Path.Combine(pasta, @"Varejo\NFCeAgente\NFCePACK.AGENTE.CONFIG");

        private void InstalarVarejo()
        {
            Process.Start("sh", $"\"{Path.Combine(PastaTestes, "varejo-instalado.sh")}\" \"{pasta}\"").WaitForExit();
        }

        private Process ExecutarAgenteHelper()
        {
            var inicio = new ProcessStartInfo("mono", $"\"{Path.Combine(PastaTestes, "Agente.Helper.exe")}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            inicio.EnvironmentVariables["LANG"] = "C.UTF-8";
            // Points mono's registry into the test folder, so the helper sees only that folder's
            // registry.
            inicio.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(pasta, "registro");
            Process processo = Process.Start(inicio);
            // Closing standard input gives the helper end-of-input at once, so a console read
            // cannot block the run.
            processo.StandardInput.Close();
            // Fails the test if the helper runs longer than 60 seconds.
            Assert.True(processo.WaitForExit(60000));
            return processo;
        }

        [Fact]
        public void RemoveChaveDaUltimaSincronizacaoEMantemAsDemais()
        {
            InstalarVarejo();

            Process processo = ExecutarAgenteHelper();

            Assert.Contains("Processo concluído com sucesso!", processo.StandardOutput.ReadToEnd());
            Assert.Equal(0, processo.ExitCode);
            string configuracao = File.ReadAllText(ArquivoConfiguracao);
            Assert.DoesNotContain("Venda_DataUltimaSincronizacao", configuracao);
            Assert.Contains("key=\"Loja_Codigo\" value=\"1\"", configuracao);
        }

        [Fact]
        public void SaiComCodigo3QuandoVarejoNaoEstaInstalado()
        {
            // Creates only the empty folder, with no installation, which should yield exit code 3.
            Directory.CreateDirectory(pasta);

            Assert.Equal(3, ExecutarAgenteHelper().ExitCode);
        }

        [Fact]
        public void SaiComCodigo2QuandoArquivoDeConfiguracaoNaoExiste()
        {
            InstalarVarejo();
            // Installs, then deletes the configuration file so that only its absence causes exit
            // code 2.
            File.Delete(ArquivoConfiguracao);

            Assert.Equal(2, ExecutarAgenteHelper().ExitCode);
        }
    }
}
