/*
 * Holds process-wide Context and MetadataServices instances behind read-only properties. Both stay
 * null until Initialize runs, and each further call replaces them with new instances.
 */
using System;
using Ixnerix.Breezer.Services;
using System.Windows;

namespace Ixnerix.Breezer
{
    public static class Engine
    {
        #region Private property/ies

        private static Context context;
        private static MetadataServices metadata;

        #endregion
        #region Public proeprty/ies

        public static Guid SessionId { get; private set; }
        public static MetadataServices Metadata { get { return metadata; } }
        public static Context Context { get { return context; } }

        #endregion

        static Engine()
        {
            // Nothing in this class assigns another value, so SessionId reads as Guid.Empty.
            SessionId = Guid.Empty;
        }

        internal static void Initialize()
        {
            Engine.context = new Context();
            Engine.metadata = new MetadataServices();
        }
    }
}
