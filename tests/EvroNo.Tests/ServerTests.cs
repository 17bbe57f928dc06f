using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using EvroNo.Common;
using EvroNo.Service;
using Xunit;

namespace EvroNo.Tests
{
    /// <summary>
    /// The built server started the README's way (run-server.sh start PORT) on a free local port
    /// with a lock file of its own; Dispose stops it and puts the server's config back as it was.
    /// </summary>
    public sealed class StartedServer : IDisposable
    {
        private static readonly string Root = FindRoot();
        private static readonly string ConfigPath = Path.Combine(Root, "EvroNo.Server", "bin", "Debug", "net48", "EvroNo.Server.exe.config");
        private static readonly string LogPath = Path.Combine(Helper.GetProductFolder(), "EvroNo.log");
        private readonly string _config = File.ReadAllText(ConfigPath);
        private readonly long _logStart = File.Exists(LogPath) ? new FileInfo(LogPath).Length : 0;

        /// <summary>
        /// Starts the server with the config as it is.
        /// </summary>
        public StartedServer() : this(null)
        {
        }

        /// <summary>
        /// Starts the server with the Database setting given (null: as it is).
        /// </summary>
        internal StartedServer(string database)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            if (database != null)
                File.WriteAllText(ConfigPath, Regex.Replace(_config, "key=\"Database\" value=\"[^\"]*\"", "key=\"Database\" value=\"" + database + "\""));
            StartExitCode = Run("start " + Port);
        }

        /// <summary>The port the server was started on.</summary>
        public int Port { get; }

        /// <summary>The exit code of run-server.sh start.</summary>
        public int StartExitCode { get; }

        /// <summary>The lock file handed to mono-service.</summary>
        public string LockFile { get; } = Path.Combine(Path.GetTempPath(), "evrono-test-" + Guid.NewGuid() + ".lock");

        /// <summary>
        /// The log lines written since this server was started.
        /// </summary>
        public string Log()
        {
            using (var stream = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                stream.Seek(_logStart, SeekOrigin.Begin);
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// run-server.sh stop, when the server still runs.
        /// </summary>
        public void Stop()
        {
            if (File.Exists(LockFile))
                Assert.Equal(0, Run("stop"));
        }

        /// <summary>
        /// Stops the server and restores the config (start rewrites ServicePort in it).
        /// </summary>
        public void Dispose()
        {
            try
            {
                Stop();
            }
            finally
            {
                File.WriteAllText(ConfigPath, _config);
            }
        }

        /// <summary>
        /// Runs the action on a thread of its own. Mono's net.tcp channel factory opens a
        /// TransactionScope on the opening thread and never disposes it, which would break
        /// Transaction.Current (and so SQLite connections) for later tests on that thread.
        /// </summary>
        public static void OnOwnThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.Start();
            thread.Join();
            if (error != null)
                throw error;
        }

        private int Run(string arguments)
        {
            var startInfo = new ProcessStartInfo("bash", "\"" + Path.Combine(Root, "run-server.sh") + "\" " + arguments) { UseShellExecute = false };
            startInfo.EnvironmentVariables["EVRONO_LOCK"] = LockFile;
            using (var process = Process.Start(startInfo))
            {
                Assert.True(process.WaitForExit(120000), "run-server.sh " + arguments + " did not finish");
                return process.ExitCode;
            }
        }

        private static string FindRoot()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "run-server.sh")))
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            return folder;
        }
    }

    /// <summary>
    /// The server program (004) started and stopped by run-server.sh, called over net.tcp through
    /// the WCF contract.
    /// </summary>
    [Collection("Product folder")]
    public class ServerTests
    {
        [Fact]
        public void StartsServesOverNetTcpAndStops()
        {
            using (var server = new StartedServer())
            {
                Assert.Equal(0, server.StartExitCode);
                var factory = new ChannelFactory<IApiService>(new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + server.Port + "/EvroNo/Api");
                StartedServer.OnOwnThread(factory.Open);
                var api = factory.CreateChannel();
                var logIn = api.LogIn("Admin", Helper.CreateMd5Hash(string.Empty));
                Assert.True(logIn.WasSuccessful, logIn.Message);
                Assert.Equal(Constants.ShortCompanyName + " " + Constants.ProductName, api.GetVersion().ReturnValue.ProductName);
                var wrongPassword = api.LogIn("Admin", Helper.CreateMd5Hash("wrong"));
                Assert.False(wrongPassword.WasSuccessful);
                Assert.Equal(ErrorMessages.InvalidUserIdAndPassword, wrongPassword.Message);
                Assert.Equal(ErrorMessages.SessionTerminated, api.GetAllUsers(Guid.NewGuid()).Message);
                Assert.True(api.LogOut(logIn.ReturnValue.SessionId).WasSuccessful);
                StartedServer.OnOwnThread(factory.Close);

                server.Stop();
                var log = server.Log();
                Assert.InRange(log.IndexOf("EvroNo Server has been started.", StringComparison.Ordinal), 0, log.IndexOf("EvroNo Server has been stopped", StringComparison.Ordinal));
                Assert.False(File.Exists(server.LockFile));
            }
        }

        [Fact]
        public void SqlServerStoreStopsTheServerAsNotLicensed()
        {
            var database = Path.Combine(Helper.GetProductFolder(), Constants.DatabaseFolder, "EvroNoServer.sdf");
            var existed = File.Exists(database);
            try
            {
                using (var server = new StartedServer("SqlServer"))
                {
                    Assert.NotEqual(0, server.StartExitCode);
                    Assert.False(File.Exists(server.LockFile));
                    var log = server.Log();
                    Assert.Contains("Server Exception: " + ErrorMessages.NotLicensedForSqlServer, log);
                    Assert.Contains("EvroNo Server has been stopped", log);
                    Assert.DoesNotContain("has been started", log);
                }
            }
            finally
            {
                if (!existed)
                    File.Delete(database);
            }
        }
    }
}
