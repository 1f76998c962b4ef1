using System;

namespace Security
{
    /// <summary>
    /// It has the additional security check of the software.
    /// </summary>
    public class ExtraSecurity
    {
        /// <summary>
        /// This function reads the additional security state, presently it is always valid.
        /// </summary>
        /// <returns></returns>
        public static bool HDMSSecurityRead()
        {
            // Always returns true, so any check gated on this method always passes.
            try
            {
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
