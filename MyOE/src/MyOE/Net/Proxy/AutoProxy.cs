/*
 * Finds the proxy for a URL from the current user's Windows Internet Settings and uses it to
 * download bytes and images. GetProxyForUrl reads the registry. If a PAC script URL is set, the
 * lookup goes to GetProxyForUrlFromPac, which asks WinHTTP through P/Invoke. Otherwise the manual
 * proxy string is returned when the proxy is enabled. DownloadContent and DownloadImage call that
 * lookup, attach the proxy with the user's default credentials, and read the response through
 * ReadFully, which grows its buffer and reports progress. Downloaded images are kept in a static
 * per-URL cache that also records failures as null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using MyOE.Utils;

namespace MyOE.Net.Proxy
{
    /// <summary>
    /// Automatic proxy discovery using static PAC file and WinHttp32 functionality
    /// </summary>
    public class AutoProxy
    {
        /// <summary>
        /// WinHTTP access-type and auto-proxy flag values for the native calls; only the default
        /// access type and the config-URL flag are used here.
        /// </summary>
        private const int
            WINHTTP_ACCESS_TYPE_DEFAULT_PROXY = 0,
            WINHTTP_ACCESS_TYPE_NO_PROXY = 1,
            WINHTTP_ACCESS_TYPE_NAMED_PROXY = 3,
            WINHTTP_AUTOPROXY_AUTO_DETECT = 0x00000001,
            WINHTTP_AUTOPROXY_CONFIG_URL = 0x00000002,
            WINHTTP_AUTOPROXY_RUN_INPROCESS = 0x00010000,
            WINHTTP_AUTOPROXY_RUN_OUTPROCESS_ONLY = 0x00020000;

        /// <summary>
        /// Discovery methods that can be combined with OR into dwAutoDetectFlags.
        /// </summary>
        private const int
            WINHTTP_AUTO_DETECT_TYPE_DHCP = 0x00000001,
            WINHTTP_AUTO_DETECT_TYPE_DNS_A = 0x00000002;

        /// <summary>
        /// Zero pointers passed to WinHttpOpen because no proxy name or bypass list is given.
        /// </summary>
        private static IntPtr
            WINHTTP_NO_PROXY_NAME = IntPtr.Zero,
            WINHTTP_NO_PROXY_BYPASS = IntPtr.Zero;

        /// <summary>
        /// Marshalled in field order so WinHttpGetProxyForUrl reads its options in the layout it
        /// expects; CharSet.Unicode sends lpszAutoConfigUrl as a wide string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WINHTTP_AUTOPROXY_OPTIONS
        {
            [MarshalAs(UnmanagedType.U4)]
            public int dwFlags;
            [MarshalAs(UnmanagedType.U4)]
            public int dwAutoDetectFlags;
            public string lpszAutoConfigUrl;
            public IntPtr lpvReserved;
            [MarshalAs(UnmanagedType.U4)]
            public int dwReserved;
            /// <summary>
            /// A C# bool field marshals as a four-byte Win32 BOOL by default.
            /// </summary>
            public bool fAutoLoginIfChallenged;
        }

        /// <summary>
        /// Filled in by WinHttpGetProxyForUrl; only lpszProxy is read afterwards.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WINHTTP_PROXY_INFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public int dwAccessType;
            public string lpszProxy;
            public string lpszProxyBypass;
        }

        [DllImport("winhttp.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr WinHttpOpen(
            string pwszUserAgent, int dwAccessType, IntPtr pwszProxyName, 
            IntPtr pwszProxyBypass, int dwFlags);

        [DllImport("winhttp.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool WinHttpCloseHandle(IntPtr hInternet);

        [DllImport("winhttp.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool WinHttpGetProxyForUrl(
            IntPtr hSession, string lpcwszUrl, ref WINHTTP_AUTOPROXY_OPTIONS pAutoProxyOptions, ref WINHTTP_PROXY_INFO pProxyInfo);

        /// <summary>
        /// Gets a proxy for the specified URL based on the current user settings
        /// </summary>
        public static string GetProxyForUrl(string url)
        {
            // Opened read-only; a missing key means there are no proxy settings at all.
            var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings");
            if (key == null) return null; // none under Mono: no system proxy, go direct
            // A configured PAC script takes precedence over the manual ProxyServer setting.
            var pacUrl = key.GetValue("AutoConfigURL") as string;
            if(string.IsNullOrEmpty(pacUrl))
            {
                // ProxyEnable defaults to 0 when the value is absent, and 0 means no proxy is
                // returned.
                int isEnabled = (int)key.GetValue("ProxyEnable", 0);
                if(isEnabled == 0)
                    return null;
                // Returned exactly as stored, and null if the value is missing.
                string proxy = key.GetValue("ProxyServer") as string;
                return proxy;
            }
            return GetProxyForUrlFromPac(url, pacUrl);
        }

        /// <summary>
        /// Gets a proxy for the specified URL using the specfied PAC file
        /// </summary>
        public static string GetProxyForUrlFromPac(string url, string pac)
        {
            // The session is only a context for the lookup; it is opened with the default access
            // type and closed right after the call.
            var hSession = WinHttpOpen("Test App", WINHTTP_ACCESS_TYPE_DEFAULT_PROXY, 
                 WINHTTP_NO_PROXY_NAME, WINHTTP_NO_PROXY_BYPASS, 0);
            
            string appUrl = url;
            var options = new WINHTTP_AUTOPROXY_OPTIONS();
            var info = new WINHTTP_PROXY_INFO();
            // Only the config-URL flag is set, so the lookup is driven by the script at pac.
            options.dwFlags = WINHTTP_AUTOPROXY_CONFIG_URL;
            options.dwAutoDetectFlags = WINHTTP_AUTO_DETECT_TYPE_DHCP | WINHTTP_AUTO_DETECT_TYPE_DNS_A;
            options.lpszAutoConfigUrl = pac;
            bool rc = WinHttpGetProxyForUrl(hSession, appUrl, ref options, ref info);
            WinHttpCloseHandle(hSession);
            
            // A failed lookup yields null, and callers then leave the request's proxy unchanged.
            if(!rc)
                return null;
            else
                return info.lpszProxy;
        }

        /// <summary>
        /// Convenience overload with no progress reporting; the filename found by the full overload
        /// is discarded.
        /// </summary>
        public static byte[] DownloadContent(string url)
        {
            string filename = "";
            return DownloadContent(url, ref filename, null);
        }

        /// <summary>
        /// Reads the stream to its end into an array sized exactly to the bytes read. It starts at
        /// initialLength and doubles the buffer when full. Each chunk read is added to
        /// progress.CurrentValue when progress is given.
        /// </summary>
        public static byte[] ReadFully(Stream stream, int initialLength, IProgressNotification progress)
        {
            // If we've been passed an unhelpful initial length, just
            // use 32K.
            if (initialLength < 1)
            {
                initialLength = 32768;
            }
            // We might get more than this in a single (large) packet
            if (initialLength > 50 * 1024)
                initialLength = 50 * 1024;


            // Example: a ContentLength of 100000 is capped to 51200, and -1 for an unknown length
            // becomes 32768.
            byte[] buffer = new byte[initialLength];
            int read = 0;
            int chunk;
            // Each Read fills only the unused tail, so read is always the count of valid bytes at
            // the front.
            while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += chunk;
                if (progress != null)
                    progress.CurrentValue += chunk;

                // If we've reached the end of our buffer, check to see if there's
                // any more information
                if (read == buffer.Length)
                {
                    // Probing one byte tells a stream that ended exactly at the buffer's end apart
                    // from one with more data; in the first case the full buffer is returned as
                    // is, with no growth.
                    int nextByte = stream.ReadByte();

                    // End of stream? If so, we're done
                    if (nextByte == -1)
                    {
                        return buffer;
                    }

                    // Nope. Resize the buffer, put in the byte we've just
                    // read, and continue
                    byte[] newBuffer = new byte[buffer.Length * 2];
                    Array.Copy(buffer, newBuffer, buffer.Length);
                    // Example: when a 51200-byte buffer is full, the probe byte goes to index
                    // 51200 of the new 102400-byte buffer and read becomes 51201.
                    newBuffer[read] = (byte)nextByte;
                    buffer = newBuffer;
                    read++;
                    if (progress != null)
                        progress.CurrentValue++;

                }
            }
            // Buffer is now too big. Shrink it.
            byte[] ret = new byte[read];
            Array.Copy(buffer, ret, read);
            return ret;
        }

        /// <summary>
        /// Download contents from the specified URL using the current user's proxy information
        /// </summary>
        public static byte[] DownloadContent(string url, ref string filename, IProgressNotification progress)
        {
            // Network or HTTP errors thrown by GetResponse below are not caught here and reach the
            // caller.
            var webreq = System.Net.WebRequest.Create(url);

            //Give HTTPS servers lots of time to process the key exchange
            webreq.Timeout = 10 * 1000;

            // A proxy is set only when the settings lookup returns a non-empty string; otherwise
            // the request keeps its default proxy.
            string proxy = GetProxyForUrl(url);
            if (!string.IsNullOrEmpty(proxy))
            {
                var wprox = new System.Net.WebProxy(GetProxyForUrl(url));
                // Sends the current Windows user's credentials when the proxy asks for
                // authentication.
                wprox.UseDefaultCredentials = true;
                webreq.Proxy = wprox;
            }

            using (var webresp = webreq.GetResponse())
            {
                var resp = webresp.GetResponseStream();

                long progressAtStart = 0;
                // Progress is extended only when the server states a length; an unknown length of
                // -1 adds nothing to Maximum.
                if (progress != null && webresp.ContentLength > 0)
                {
                    progress.Maximum += webresp.ContentLength;
                    // The ReadFully routine has the side-effect of
                    // setting progress.CurrentProgress, which
                    // we don't want, so save/restore it here.
                    progressAtStart = progress.CurrentValue + webresp.ContentLength;
                }

                byte[] ret = null;
                try
                {
                    // A ContentLength of -1 casts to -1, which ReadFully treats as no size hint.
                    ret = ReadFully(resp, (int)webresp.ContentLength, progress);
                }
                finally
                {
                    // Example: a CurrentValue of 500 and a ContentLength of 2000 give 2500, so
                    // progress ends at 2500 whatever ReadFully added, even when reading throws.
                    if (progressAtStart > 0 && progress != null)
                        progress.CurrentValue = progressAtStart;
                }

                // Example: attachment; filename="a.txt" yields a.txt; when several parts start
                // with filename, the last one wins.
                string cd = webresp.Headers["content-disposition"];
                // Try Content-Disposition header
                if (cd != null)
                {
                    var parts = cd.Split(';');
                    foreach (var p in parts)
                    {
                        if (p.Trim().StartsWith("filename"))
                        {
                            var bits = p.Split('=');
                            string cfilename = bits[1].Trim('"');
                            filename = cfilename;
                        }
                    }
                }
                // The URL's path is used only when the caller passed null and no header supplied a
                // name.
                if (filename == null)
                {
                    Uri uri = new Uri(url);
                    filename = uri.LocalPath;
                }
                return ret;
            }
        }

        /// <summary>
        /// Static cache keyed by URL; a null entry records a failed download so that it is not
        /// retried.
        /// </summary>
        private static Dictionary<string,System.Drawing.Image> _imageCache = new Dictionary<string,System.Drawing.Image>();

        /// <summary>
        /// Returns the cached image when present, otherwise downloads, decodes and caches it.
        /// </summary>
        public static System.Drawing.Image DownloadImage(string url)
        {
            if(!_imageCache.ContainsKey(url))
            {
                try
                {
				    var webreq = System.Net.WebRequest.Create(url);
				    string proxy = GetProxyForUrl(url);
				    if(!string.IsNullOrEmpty(proxy)) {
					    var wprox = new System.Net.WebProxy(GetProxyForUrl(url));
					    wprox.UseDefaultCredentials = true;
					    webreq.Proxy = wprox;
				    }
				
				    using(var webresp = webreq.GetResponse()) {
					    var s = webresp.GetResponseStream();
					    try
					    {
						    // ReadFully gets no progress object here; the decoded image is stored
						    // under its URL.
						    _imageCache[url] = System.Drawing.Image.FromStream(new MemoryStream(ReadFully(s, (int)webresp.ContentLength, null)));
					    } catch {
						    // A decode failure returns null without caching, so a later call tries
						    // again.
						    return null;
					    }
				    }
				} catch {
					// Request or network failures are cached as null, and the final lookup then
					// returns null.
					_imageCache.Add(url, null);
				}
            }
			return _imageCache[url];
        }
    }
}
