/*
 * Singleton that binds UnmInvoker to the Spdq DLL. It supplies the DLL name used when parsing
 * native error text, plus getSpdqString and doSpdqCmd as the delegates the base class uses to read
 * and write native variables.
 */
namespace Telnedex.Insight.Interop
{
    using System;

    /// <summary>
    /// Provides abstract "safe" interface to Spdq DLL calls
    /// </summary>
    internal class SpdqInvoker : UnmInvoker
    {
        protected override String SourceDLL
        {
            get
            {
                return "Spdqdll.dll";
            }
        }

        protected override APIDelegates.CommandResultDelegate GetStringDelegate
        {
            get
            {
                return new APIDelegates.CommandResultDelegate(SpdqInterop.getSpdqString);
            }
        }

        protected override APIDelegates.CommandResultDelegate DoCmdDelegate
        {
            get
            {
                return new APIDelegates.CommandResultDelegate(SpdqInterop.doSpdqCmd);
            }
        }

        /// <summary>
        /// Created eagerly by the static initializer. The private constructor prevents other
        /// instances.
        /// </summary>
        public static SpdqInvoker Instance
        {
            get
            {
                return SpdqInvoker.instance;
            }
        }

        /// <summary>
        /// Private constructor to ensure this is a singleton class.
        /// </summary>
        private SpdqInvoker()
        { }

        private static readonly SpdqInvoker instance = new SpdqInvoker();
    }
}
