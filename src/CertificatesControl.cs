/*
 * Keeps the thumbprints of the user's own certificate, an additional certificate and a recipient
 * certificate, and resolves them to certificates from the Windows stores on demand. A single
 * lazily created instance loads the user and recipient thumbprints from the application's registry
 * key when it is constructed. It writes the non-empty ones back from SaveThumbprints or its
 * finalizer. When a thumbprint is empty, the certificate properties and the Choose methods open
 * the system selection dialog over a Store and keep the chosen certificate's thumbprint. The Check
 * methods test presence, private key, expiry and enhanced key usage, and show a message box for
 * some failures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Support
{
    public class CertificatesControl
    {
        #region Singleton

        /// <summary>
        /// Guards instance creation, the constructor's registry load, the finalizer's save and each
        /// certificate property. A selection dialog opened from a property runs while this lock is
        /// held, so GetInstance on another thread waits until the dialog closes.
        /// </summary>
        private static readonly object LockObject = new object();
        private static CertificatesControl _instance;
        
        public static CertificatesControl GetInstance()
        {
            lock (LockObject)
            {
                if (_instance == null)
                {
                    _instance = new CertificatesControl();
                }
            }
            return _instance;
        }

        #endregion

        #region RegKeys

        const string UserCertificateRegKey = "UserCertificateThumbprint";
        const string RecipientCertificateRegKey = "RecipientCertificateThumbprint";

        #endregion

        #region Fields

        /// <summary>
        /// The constructor replaces the user and recipient initial values with registry values,
        /// which are null when nothing is stored. The additional thumbprint is never read from or
        /// written to the registry.
        /// </summary>
        private string _recipientCertificateThumbprint = "";
        private string _userCertificateThumbprint = "\u200E";
        private string _additionalCertificateThumbprint = "\u200E";

        #endregion

        #region Update

        private CertificatesControl()
        {
            lock (LockObject)
            {
                LoadThumbprints();
            }
        }

        ~CertificatesControl()
        {
            lock (LockObject)
            {
                SaveThumbprints(); 
            }
                
        } 

        #endregion

        #region Load&Save

        /// <summary>
        /// Uses the static registry accessor of AppSettings, so it works without AppSettings.Init.
        /// The as string cast turns a missing or non-string value into null.
        /// </summary>
        private void LoadThumbprints()
        {
            var config = AppSettings.GetSettingsRegistry();
            _userCertificateThumbprint = config.GetValue(UserCertificateRegKey, null) as string;
            _recipientCertificateThumbprint = config.GetValue(RecipientCertificateRegKey, null) as string;
        }

        /// <summary>
        /// Null or empty thumbprints are skipped, so clearing a thumbprint in memory leaves the
        /// previously stored value in the registry.
        /// </summary>
        public void SaveThumbprints()
        {
            var config = AppSettings.GetSettingsRegistry();
            if (!String.IsNullOrEmpty(_userCertificateThumbprint))
            {
                config.SetValue(UserCertificateRegKey, _userCertificateThumbprint);
            }
            if (!String.IsNullOrEmpty(_recipientCertificateThumbprint))
            {
                config.SetValue(RecipientCertificateRegKey, _recipientCertificateThumbprint);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Opens the dialog only when no user thumbprint is set, because InitCertificate returns a
        /// non-empty default unchanged.
        /// </summary>
        public void ChooseUserCertificate()
        {
            var store = new Store();
            _userCertificateThumbprint = InitCertificate(store, _userCertificateThumbprint, Properties.Resources.ChooseUserCertificateMessage);
        }

        /// <summary>
        /// Passes null as the default, so the dialog always opens. With showMsg false, a cancelled
        /// or expired choice returns null at once instead of offering a retry. In that case the
        /// stored user thumbprint becomes null.
        /// </summary>
        public string ForceChooseUserCertificate(bool showMsg = true)
        {
            var store = new Store();
            _userCertificateThumbprint = InitCertificate(store, null, Properties.Resources.ChooseUserCertificateMessage, showMsg);
            return _userCertificateThumbprint;
        }

        public void ChooseRecipientCertificate()
        {
            // Recipients come from the current user's address book. Unlike the user store, this
            // store is not limited to certificates with a private key.
            var store = new Store(StoreLocation.CurrentUser, StoreName.AddressBook, false);
            _recipientCertificateThumbprint = InitCertificate(store, _recipientCertificateThumbprint, Properties.Resources.ChooserecipientCertificateMessage);
        }

        /// <summary>
        /// Fails silently when there is no thumbprint or when the thumbprint matches no certificate
        /// in the personal store. A certificate without a private key fails with a message.
        /// Otherwise the result is the expiry check.
        /// </summary>
        public bool CheckUserCertificate()
        {
            if (String.IsNullOrEmpty(_userCertificateThumbprint))
            {
                return false;
            }
            if (UserCertificate == null)
            {
                return false;
            }
            if (!UserCertificate.HasPrivateKey)
            {
                MessageBox.Show("Сертификат некорректен - отсутствует закрытый ключ");
                return false;
            }
            return CheckCertificate(UserCertificate);
        }

        /// <summary>
        /// Returns false without a thumbprint. Otherwise RecipientCertificate looks the thumbprint
        /// up in the address book, and a missing match fails inside CheckCertificate.
        /// </summary>
        public bool CheckRecipientCertificate()
        {
            if (String.IsNullOrEmpty(_recipientCertificateThumbprint))
            {
                return false;
            }
            return CheckCertificate(RecipientCertificate);
        }

        /// <summary>
        /// Compares NotAfter with the local current time. A certificate that expired before now
        /// fails with a message; null fails without one.
        /// </summary>
        public bool CheckCertificate(X509Certificate2 cert)
        {
            if (cert == null)
            {
                return false;
            }
            if (cert.NotAfter < DateTime.Now)
            {
                MessageBox.Show("Сертификат некорректен - истек срок действия");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empty by default, which makes CheckOids accept every certificate.
        /// </summary>
        private string[] _oids = new string[0];

        /// <summary>
        ///  Массив допустимых идентификаторов использования сертификата
        /// </summary>
        public string[] ValidatingOids
        {
            get
            {
                return _oids;
            }
            set
            {
                _oids = value;
            }
        }

        /// <summary>
        /// Passes when the allowed list is empty, or when any enhanced key usage OID of the
        /// certificate equals any allowed OID. For example, with two allowed OIDs and a certificate
        /// listing one of them, it returns true. A certificate without an enhanced key usage
        /// extension fails whenever the list is non-empty. The message box appears only on failure,
        /// and only for a non-empty message.
        /// </summary>
        public bool CheckOids(X509Certificate2 cert, string message = "")
        {
            if (_oids.Count() == 0)
            {
                return true;
            }
            var certOids = GetCertificateOids(cert);
            foreach (var certOid in certOids)
            {
                foreach (var valOid in _oids)
                {
                    if (certOid.CompareTo(valOid) == 0)
                        return true;
                }
            }
            if (!String.IsNullOrEmpty(message))
            {
                MessageBox.Show(message);
            }
            return false;
        }

        /// <summary>
        /// Gathers the OIDs from every enhanced key usage extension, skipping blank values. The
        /// list is empty when the certificate has no such extension.
        /// </summary>
        public List<string> GetCertificateOids(X509Certificate2 cert)
        {
            var oids = new List<string>();
            foreach (var extension in cert.Extensions)
            {
                var keyUsage = extension as X509EnhancedKeyUsageExtension;
                if (keyUsage != null)
                {
                    foreach (var oid in keyUsage.EnhancedKeyUsages)
                    {
                        if(!String.IsNullOrWhiteSpace(oid.Value))
                            oids.Add(oid.Value);
                    }
                }
            }
            return oids;
        }

        #endregion
        #region Properties

        public string UserCertificateThumbprint
        {
            get
            {
                return _userCertificateThumbprint;
            }
            set
            {
                _userCertificateThumbprint = value;
            }
        }

        public string AdditionalCertificateThumbprint
        {
            get
            {
                return _additionalCertificateThumbprint;
            }
            set
            {
                _additionalCertificateThumbprint = value;
            }
        }

        public string RecipientCertificateThumbprint
        {
            get
            {
                return _recipientCertificateThumbprint;
            }
            set
            {
                _recipientCertificateThumbprint = value;
            }
        }

        /// <summary>
        /// Each read enumerates a fresh personal-store snapshot, and an empty thumbprint first
        /// triggers the selection dialog. Returns null when the thumbprint matches no certificate
        /// with a private key in that store.
        /// </summary>
        public X509Certificate2 UserCertificate
        {
            get
            {
                lock (LockObject)
                {
                    var store = new Store();
                    if (String.IsNullOrEmpty(_userCertificateThumbprint))
                    {
                        _userCertificateThumbprint = InitCertificate(store, _userCertificateThumbprint, Properties.Resources.ChooseUserCertificateMessage);
                    }
                    return store.GetCertificate(_userCertificateThumbprint);
                }
                
            }
        }

        /// <summary>
        /// Uses the personal store and the user-certificate prompt. Its thumbprint lives only in
        /// memory.
        /// </summary>
        public X509Certificate2 AdditioanalCertificate
        {
            get
            {
                lock (LockObject)
                {
                    var store = new Store();
                    if (String.IsNullOrEmpty(_additionalCertificateThumbprint))
                    {
                        _additionalCertificateThumbprint = InitCertificate(store, _additionalCertificateThumbprint, Properties.Resources.ChooseUserCertificateMessage);
                    }
                    return store.GetCertificate(_additionalCertificateThumbprint);
                }
            }
        }

        public X509Certificate2 RecipientCertificate
        {
            get
            {
                lock (LockObject)
                {
                    var store = new Store(StoreLocation.CurrentUser, StoreName.AddressBook, false);
                    if (String.IsNullOrEmpty(_recipientCertificateThumbprint))
                    {
                        _recipientCertificateThumbprint = InitCertificate(store, _recipientCertificateThumbprint, Properties.Resources.ChooserecipientCertificateMessage);
                    }
                    return store.GetCertificate(_recipientCertificateThumbprint);
                }
            }
        }

        /// <summary>
        /// Returns a non-empty default unchanged. Otherwise it shows the selection dialog over the
        /// store's certificates and returns the thumbprint of a choice that passes the expiry
        /// check. A cancel or an expired choice returns null at once when showMsg is false.
        /// Otherwise a Retry/Cancel box reopens the dialog on Retry and returns null on Cancel.
        /// </summary>
        private string InitCertificate(Store s, string defaultThumbprint, string message, bool showMsg = true)
        {
            if (!String.IsNullOrEmpty(defaultThumbprint))
            {
                return defaultThumbprint;
            }
            do
            {
                X509Certificate2Collection selectedCert = X509Certificate2UI.SelectFromCollection(
                        new X509Certificate2Collection(s.ToArray()),
                        message,
                        string.Empty,
                        X509SelectionFlag.SingleSelection,
                        Process.GetCurrentProcess().MainWindowHandle);
                X509Certificate2 cert = selectedCert.Count > 0 ? selectedCert[0] : null;
                if (cert != null && CheckCertificate(cert))
                {
                    return cert.Thumbprint;
                }
                if (showMsg == false)
                    return null;
            }
            while (
                    MessageBox.Show(Properties.Resources.CertificateChooseCancel, "Отмена выбора сертификата", MessageBoxButtons.RetryCancel)
                    != DialogResult.Cancel);
            return null;
        }
        #endregion
    }
}
