/*
 * Holds the single error code, WebServiceFailed, that IProPricerLicense reports through
 * LastErrorPManagedCode.
 */
using com.softwarekey.Client;
using com.softwarekey.Client.Licensing;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.ProPricer.Registration.Resources;

namespace VALNOTEC.ProPricer.Registration
{
    internal enum PlusManagedErrorCode
    {
        WebServiceFailed = 0x238d
    }
}
