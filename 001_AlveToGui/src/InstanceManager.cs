using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace AlveTo.Gui
{
    /// <summary>
    /// One running copy per name: it holds a named mutex and serves a named pipe of that name.
    /// Later copies send it their arguments, and an elevated copy its register answer, one message
    /// per connection. SharedData is raised on the pipe's thread.
    /// </summary>
    public class InstanceManager
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public enum ShareType : byte
        {
            RunArgs,
            RegistryStateResponse
        }

        public delegate void SharedDataHandler(ShareType type, object data);

        public event SharedDataHandler SharedData;

        private readonly string _name;
        private Mutex _runningMutex;
        private CancellationTokenSource _stopSource;

        public InstanceManager(string name)
        {
            _name = name;
        }

        public bool IsRunned()
        {
            try
            {
                if (!Mutex.TryOpenExisting(_name, out var mutex))
                    return false;
                mutex.Dispose();
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // It exists, made by a copy with other rights.
                return true;
            }
        }

        public void SetRunned()
        {
            _runningMutex = new Mutex(false, _name);
            _stopSource = new CancellationTokenSource();
            var token = _stopSource.Token;
            Task.Run(() => ReceiveLoop(token));
        }

        public void SetStopped()
        {
            _stopSource?.Cancel();
            _runningMutex?.Dispose();
            _runningMutex = null;
        }

        public void SendArgs(string[] args)
        {
            Send(ShareType.RunArgs, writer =>
            {
                writer.Write(args.Length);
                foreach (var arg in args)
                    writer.Write(arg);
            });
        }

        public void SendRegisterResponse(bool result)
        {
            Send(ShareType.RegistryStateResponse, writer => writer.Write(result));
        }

        private void Send(ShareType type, Action<BinaryWriter> writeData)
        {
            try
            {
                using var pipe = new NamedPipeClientStream(".", _name, PipeDirection.Out);
                pipe.Connect(5000);
                using var writer = new BinaryWriter(pipe);
                writer.Write((byte)type);
                writeData(writer);
            }
            catch (Exception e)
            {
                log.Warn(e, "Data not sent to the running copy");
            }
        }

        private async Task ReceiveLoop(CancellationToken token)
        {
            var listening = NewServer();
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // The next instance exists before this one closes, so a copy that connects
                    // meanwhile is not lost.
                    using var pipe = listening;
                    listening = NewServer();
                    await pipe.WaitForConnectionAsync(token);
                    using var reader = new BinaryReader(pipe);
                    var type = (ShareType)reader.ReadByte();
                    object data;
                    if (type == ShareType.RunArgs)
                    {
                        var args = new string[reader.ReadInt32()];
                        for (int i = 0; i < args.Length; i++)
                            args[i] = reader.ReadString();
                        data = args;
                    }
                    else
                    {
                        data = reader.ReadBoolean();
                    }

                    SharedData?.Invoke(type, data);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception e)
                {
                    log.Warn(e, "Data from another copy not received");
                }
            }
            listening.Dispose();
        }

        /// <summary>
        /// The user and the administrators may write: by default an elevated copy's pipe (with
        /// ElevationRun) would let only administrators in, not the same user's plain copy.
        /// </summary>
        private NamedPipeServerStream NewServer()
        {
            var security = new PipeSecurity();
            security.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().User, PipeAccessRights.FullControl, AccessControlType.Allow));
            security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                PipeAccessRights.FullControl, AccessControlType.Allow));
            return NamedPipeServerStreamAcl.Create(_name, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 0, 0, security);
        }
    }
}
