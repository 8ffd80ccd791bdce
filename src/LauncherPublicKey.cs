using System.Configuration;

namespace IxneMex.Launcher {
internal static class LauncherPublicKey
{
    /// <summary>
    /// Public RSA key in .NET XML form that ManifestSignatureVerifier uses to check the manifest
    /// signature before the manifest is parsed: the ManifestPublicKey setting of the launcher's
    /// config file, else the key below.
    /// </summary>
    public static readonly string Xml = ConfigurationManager.AppSettings["ManifestPublicKey"] ?? "<RSAKeyValue><Modulus>pQWJaYZCV7d8Rtq2uN955eRD3Hnqz3FYS2nkNr9+5FbxPtpk5TCY4siYdnw6YYo8C4Vz6b+R7lbYl4qQYaDztAXVBwvhFrROq7kaCZ5zJkV8zQ8C0TJjHfUcWNqVdlIS1hykEbw/8VatWHShmISc/3+oN2SeAMDLJqUTt9aWc1cs7XVRz72hrGTCrXiNl4AXPE1bXggNVvmwu9LS8cDC3Sh/yTQTY7nD+0Lrnn6QYs2/zhMkq8NzwDEiLunHeuA61XeNf1RHLZge4llnH1+wGYI8wlDsdapqPowH+ISdG1eoY7icHJeHeptYR/xniQNuIUkLICBBA+cQu4L+Cs7GIoy2qKLvITnr9SYchJqUAkphJpg7udx1eLZnPEzUw4yjQeRq8RMJhsNqrFQcMpVaXqA/5SX7dhpXbcuMHjnvlLlj154P9+hm0Km/qJSzKAxelM235gYLXJyEDEB9CZOBkG1yEjicc2YPRyhr490OruAVDMZOdYlidrfPQ+7+jMu9</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
}
}
