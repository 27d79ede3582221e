using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Evdetec.ED.Main
{
    /// <summary>
    /// Keeps one instance of the application per user. The first instance holds a named mutex and
    /// listens on an IPC channel; a later one sends its command line there and stops. The first
    /// instance hands the arguments to SignalExternalCommandLineArgs on its dispatcher.
    /// </summary>
    public static class SingleInstance<TApplication>
        where TApplication : Application, ISingleInstanceApp
    {
        private const string ChannelNameSuffix = "SingleInstanceChannel";
        private const string RemoteServiceName = "SingleInstanceService";

        private static Mutex _singleInstanceMutex;
        private static IpcServerChannel _channel;

        /// <summary>
        /// Returns true for the first instance; a later instance passes its arguments to the
        /// first and gets false.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string applicationIdentifier = uniqueName + Environment.UserName;
            string channelName = applicationIdentifier + "." + ChannelNameSuffix;

            bool firstInstance;
            _singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
            if (firstInstance)
            {
                CreateRemoteService(channelName);
            }
            else
            {
                // Element 0 is the program path; ParseArgs matches no command on it.
                SignalFirstInstance(channelName, NativeMethods.CommandLineToArgvW(Environment.CommandLine));
            }

            return firstInstance;
        }

        /// <summary>
        /// Releases the mutex and closes the channel, so a later start becomes the first instance.
        /// </summary>
        public static void Cleanup()
        {
            if (_singleInstanceMutex != null)
            {
                _singleInstanceMutex.ReleaseMutex();
                _singleInstanceMutex.Close();
                _singleInstanceMutex = null;
            }

            if (_channel != null)
            {
                ChannelServices.UnregisterChannel(_channel);
                _channel = null;
            }
        }

        private static void CreateRemoteService(string channelName)
        {
            var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            IDictionary properties = new Hashtable();
            properties["name"] = channelName;
            properties["portName"] = channelName;
            properties["exclusiveAddressUse"] = "false";

            _channel = new IpcServerChannel(properties, serverProvider);
            ChannelServices.RegisterChannel(_channel, true);
            RemotingServices.Marshal(new RemoteService(), RemoteServiceName);
        }

        private static void SignalFirstInstance(string channelName, IList<string> args)
        {
            var clientChannel = new IpcClientChannel();
            ChannelServices.RegisterChannel(clientChannel, true);

            var firstInstance = (RemoteService)RemotingServices.Connect(
                typeof(RemoteService), "ipc://" + channelName + "/" + RemoteServiceName);
            if (firstInstance != null)
            {
                firstInstance.InvokeFirstInstance(args);
            }
        }

        /// <summary>
        /// Lives in the first instance; a later instance calls it through a remoting proxy.
        /// </summary>
        private class RemoteService : MarshalByRefObject
        {
            public void InvokeFirstInstance(IList<string> args)
            {
                if (Application.Current != null)
                {
                    // The handler opens windows, so it runs on the UI thread.
                    Application.Current.Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal,
                        new Action(() => ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
                }
            }

            /// <summary>
            /// Null keeps the service alive for the whole run instead of the default lease.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
