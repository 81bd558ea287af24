/*
 * Enumerates the certificates of one Windows store location and name. By default this is the
 * current user's personal store, restricted to certificates with a private key. The first
 * enumeration takes a snapshot through Update, and later enumerations reuse it until Update is
 * called again. GetCertificate searches that snapshot by thumbprint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Support
{
    /// <summary>
    /// Представляет собой список сертификатов в хранилище.
    /// </summary>
    public sealed class Store : IEnumerable<X509Certificate2>
    {
        private readonly StoreLocation _location;
        private IEnumerable<X509Certificate2> _certificates;
        private readonly StoreName _name;
        private readonly bool _justWithPrivateKey;

        public Store(StoreLocation location = StoreLocation.CurrentUser, StoreName name = StoreName.My, bool justWithPrivateKey = true)
        {
            // Values outside the enums, such as a cast integer, throw before any store is opened.
            if (!Enum.IsDefined(typeof(StoreLocation), location))
            {
                throw new ArgumentException(Properties.Resources.UnknownStoreLocation);
            }
            if (!Enum.IsDefined(typeof(StoreName), name))
            {
                throw new ArgumentException(Properties.Resources.UnknownStoreName);
            }
            _location = location;
            _name = name;
            _justWithPrivateKey = justWithPrivateKey;
        }

        private static IEnumerable<X509Certificate2> GetCertificates(
            X509Certificate2Collection certificates, bool justWithPrivateKey)
        {
            foreach (X509Certificate2 certificate in certificates)
            {
                // With the filter on, certificates without a private key are skipped. The
                // address-book store used for recipients turns the filter off.
                if (justWithPrivateKey && !certificate.HasPrivateKey)
                {
                    continue;
                }
                yield return certificate;
            }
        }

        public IEnumerator<X509Certificate2> GetEnumerator()
        {
            // Only the first enumeration reads the system store, so certificates added later are
            // not seen until Update runs again.
            if (_certificates == null)
            {
                Update();
            }
            return _certificates.GetEnumerator();
        }

        public X509Certificate2 GetCertificate(string thumbprint)
        { 
            // Thumbprints compare case-insensitively, so lowercase hex still matches. Returns null
            // when nothing matches.
            return this.FirstOrDefault(certificate => string.Equals(certificate.Thumbprint, thumbprint, StringComparison.InvariantCultureIgnoreCase));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Update()
        {
            var x509Store = new X509Store(_name, _location);
            x509Store.Open(OpenFlags.ReadOnly);
            // GetCertificates is a lazy iterator over a copy of the collection taken now (Mono
            // empties the store's own collection when the store closes), so filtering runs on each
            // enumeration after the store is closed.
            _certificates = GetCertificates(new X509Certificate2Collection(x509Store.Certificates), _justWithPrivateKey);
            x509Store.Close();
        }
    }
}
