using System;
using System.Collections;

namespace Zalnorel.Tools
{
    public static class MemoryController
    {
        /// <summary>
        /// Frees the memory that nothing uses any more, then waits a frame; yielded by the picture loaders.
        /// </summary>
        public static IEnumerator ClearMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            yield return null;
        }
    }
}
