namespace DraleVan {
    using System;
    using System.Reflection;

    /// <summary>
    /// Helper class stub for getting value of current version
    /// </summary>
    public static class Updater {
        /// <summary>
        /// Gets the current version from the assembly
        /// </summary>
        public static short Version {
            get {
                Assembly assemInfo = Assembly.GetExecutingAssembly();
                Version ver = assemInfo.GetName().Version;

                return ver.MinorRevision;
            }
        }
    }
}
