/*
 * Forces a full garbage collection, then blocks until pending finalizers have run.
 */
using System;

namespace PubMethod
{
    public class pubMethod
    {
        //释放处理后留下的内存
        public static void memoryDispose(object obj)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
