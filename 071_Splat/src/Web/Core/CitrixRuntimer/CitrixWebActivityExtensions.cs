/*
 * Supplies activities that implement ICitrixWebActivity with a remote runtimer through an
 * extension method. Every call returns the same process-wide instance, created on first use.
 * Creation wires a wrapped Citrix stream factory, plus a reader and writer over one shared
 * serializer, into two version-keyed clients. A handshake client takes that table, and a runtimer
 * pairs it with a message factory.
 */
using System;
using System.Collections.Generic;
using VALVINOR.Core;
using VALVINOR.Remote;
using VALVINOR.Remote.Citrix;
using VALVINOR.Remote.Client;
using VALVINOR.Remote.Commands;
using VALVINOR.Remote.IO;
using CitrixSerializer;

namespace Web.Core.CitrixRuntimer
{
    public static class CitrixWebActivityExtensions
    {
        #region Remote Runtimer

        /// <summary>
        /// Gets the Remote Runtimer for this Activity.
        /// </summary>
        public static IRemoteRuntimer GetCitrixRuntimer<T>(this T a) where T : Activity, ICitrixWebActivity
        {
            return CitrixRuntimerLazy.Value;
        }

        /// <summary>
        /// Lazy in its default mode is thread-safe, so CreateCitrixRuntimer runs once and all
        /// callers share its result.
        /// </summary>
        static readonly Lazy<IRemoteRuntimer> CitrixRuntimerLazy = new(CreateCitrixRuntimer);

        static IRemoteRuntimer CreateCitrixRuntimer()
        {

            RepeatableRemoteStreamFactory repeatableRemoteStreamFactory = new RepeatableRemoteStreamFactory(new CitrixRemoteStreamFactory());
            var reader = new ObjectReader(CitrixSerializer.CitrixSerializer.SerializerLazy.Value);
            var writer = new ObjectWriter(CitrixSerializer.CitrixSerializer.SerializerLazy.Value);
            var versionToClient = new Dictionary<Version, IRemoteClient>()
            {
                { new Version(1,3,0,0) ,  new PingingRemoteClient(
                            repeatableRemoteStreamFactory,
                            reader: reader, writer: writer)
                },
                { new Version(0,0) ,new RemoteClient(repeatableRemoteStreamFactory, reader: reader, writer: writer) }
            };

            var remotClient = new HandshakeRemoteClient(versionToClient);

            var remoteMessageFactory = new RemoteMessageFactory(new RemoteMessageFactoryOptions { MessageVersion = new Version(3, 0) });



            return new CitrixRemoteRuntimer(remotClient, remoteMessageFactory);
        }

        #endregion
    }
}
