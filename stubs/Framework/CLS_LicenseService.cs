// Stand-in for the maker's licence web service (MinetraLicenseService.Service and its proxy
// CLS_LicenseServiceProxy): it always refuses, no project is ever found there.
using System;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer
{
    public class CLS_LicenseServiceProxy
    {
        /// <summary>Nothing to activate: the service is never reachable here.</summary>
        public void LicenseServiceActive()
        {
        }

        public CLS_ProjectInfo GetProject(int id) => null;
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService
{
    public class AuthSoapHd
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class CLS_ProjectInfo
    {
        public int Id { get; set; }
        public int LicenseObjectId { get; set; }
        public string EstuderDatabsase { get; set; }
        public string PasswordDatabase { get; set; }
        public string EbookDatabase { get; set; }
        public string PasswordPassword { get; set; }
        public string ConfigurationName { get; set; }
        public string PasswordServer { get; set; }
        public string PasswordUser { get; set; }
    }

    public class Service : IDisposable
    {
        public AuthSoapHd AuthSoapHdValue { get; set; }

        public CLS_ProjectInfo GetProject(int id) => null;

        public void Dispose()
        {
        }
    }
}
