/*
 * Checks an RSA signature over the raw manifest bytes against a built-in public key, turning every
 * failure into a CryptographicException so a caller can cancel an update with one catch. Plain
 * data classes describe the manifest's file list (path, size, SHA-256) and a plan of temporary
 * files waiting to replace destinations. A helper hashes a file on the thread pool into hex text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace IxneMex.Launcher
{
    internal static class ManifestSignatureVerifier
    {
        public static void Verify(byte[] manifestBytes, string base64Signature)
        {
            // The key is checked first, so an unconfigured launcher fails before the signature is
            // parsed.
            if (String.IsNullOrWhiteSpace(LauncherPublicKey.Xml))
                throw new CryptographicException("El launcher todavía no tiene configurada la clave pública RSA.");

            byte[] signature;
            try
            {
                // Trim drops surrounding whitespace, such as a trailing newline in the signature
                // file.
                signature = Convert.FromBase64String(base64Signature.Trim());
            }
            catch (FormatException)
            {
                // A Base64 error is rethrown as CryptographicException so callers see one
                // exception type.
                throw new CryptographicException("manifest.sig no contiene una firma Base64 válida.");
            }

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                // The imported public key is not kept in the machine's key store.
                rsa.PersistKeyInCsp = false;
                rsa.FromXmlString(LauncherPublicKey.Xml);
                // VerifyData hashes manifestBytes with SHA-256 itself, then checks the signature
                // with PKCS#1 v1.5 padding.
                if (!rsa.VerifyData(manifestBytes, CryptoConfig.MapNameToOID("SHA256"), signature))
                    throw new CryptographicException("La firma RSA del manifiesto no es válida. Actualización cancelada.");
            }
        }
    }

    public sealed class UpdateManifest
    {
        public string Version { get; set; }
        public string GeneratedAt { get; set; }
        public List<ManifestFile> Files { get; set; }
    }

    public sealed class ManifestFile
    {
        public string Path { get; set; }
        public long Size { get; set; }
        public string Sha256 { get; set; }
    }

    public sealed class SelfUpdatePlan
    {
        public string LauncherPath { get; set; }
        public List<PendingReplacement> Replacements { get; set; }
    }

    public sealed class PendingReplacement
    {
        public string TemporaryPath { get; set; }
        public string DestinationPath { get; set; }
        public string Sha256 { get; set; }
    }

    internal static class HashUtility
    {
        public static Task<string> Sha256Async(string filePath)
        {
            // Errors such as a missing file come out when the returned task is awaited.
            return Task.Run(delegate()
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (SHA256 sha256 = SHA256.Create())
                {
                    byte[] hash = sha256.ComputeHash(stream);
                    // Bytes {0xAB, 0x01} become "AB-01", then "AB01", so a digest is 64 uppercase
                    // hex characters.
                    return BitConverter.ToString(hash).Replace("-", String.Empty);
                }
            });
        }
    }
}
