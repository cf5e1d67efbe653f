/*
 * Describes update files, the devices they belong to, updater details and printer settings as
 * plain data holders. VelderelFileInfo works out a file's type, bytes per location and address
 * mask in one of two ways: from the file name alone, or from catalogue strings for name, version,
 * sig and type. VelderelDeviceInfo keeps lists of such files and finds the first file of a given
 * type. The global alias makes FileTypeUsb usable in every file of the compilation without a local
 * using.
 */
global using FileTypeUsb = IxlaDor.FileType;
using System;
using System.Collections.Generic;

namespace IxlaDor {
    // One enum under two names: VelderelFileInfo's (Primary, ...) and Form1's (FileTypeUsb.Firmware, ...).
    // Its value is the type byte of the program-start report.
    public enum FileType : byte {
        /// <summary>
        /// None is 0, the default value of the field. It is also the fallback for an unknown
        /// extension or type string.
        /// </summary>
        None,
        Primary,
        LedMux,
        PhysExpansion,
        WebView,
        Firmware = Primary,
        Fpga = LedMux,
        Bootloader = PhysExpansion,
        WaveFile = WebView
    }

    public enum GaldavioSerialUpdateState {
        Idle,
        Writing,
        Written,
        Failed
    }

    public class VelderelFileInfo: IDisposable{
        public string name;
        public string fullPath;
        public int version;
        public string sig;
        public FileType type;
        public UInt16 maxBytesPerLocation;
        public UInt16 addressMask;

        /// <summary>
        /// The "NO FILE" entry is a placeholder: it has version 0 and leaves maxBytesPerLocation
        /// and addressMask at 0.
        /// </summary>
        public VelderelFileInfo(string aName, string aPath) {
            if (aName == "NO FILE") {
                name = aName;
                fullPath = aName;
                sig = "xxxxxx";
                type = FileType.None;
                return;
            }

            name = aName;
            fullPath = aPath;
            // Both substrings need at least 8 characters, and the check asks for 12. From
            // "ABCDE123wxyz.velderel" it takes sig "*ABCDE" and version 123. A shorter name leaves sig
            // null and version 0, and so does a non-numeric version slice, since TryParse writes 0
            // on failure.
            if (aName.Length >= 12) {
                sig = "*" + name.Substring(0, 5);
                Int32.TryParse(name.Substring(5, 3), out version);
            }
            // The extensions are tested in order and the first match returns. EndsWith(string) is
            // case-sensitive, so "X.P32" falls through to None. For example, "ABCDE123wxyz.p32"
            // gives Primary with 4 bytes per location and mask 0x1FFF.
            if (name.EndsWith(".velderel")) {
                type = FileType.Primary;
                maxBytesPerLocation = 3;
                addressMask = 0x3FF;
                return;
            }
            if (name.EndsWith(".p32")) {
                type = FileType.Primary;
                maxBytesPerLocation = 4;
                addressMask = 0x1FFF;
                return;
            }
            if (name.EndsWith(".a32")) {
                type = FileType.Primary;
                maxBytesPerLocation = 4;
                addressMask = 0x7FF;
                return;
            } 
            if (name.EndsWith(".e32")) {
                type = FileType.PhysExpansion;
                maxBytesPerLocation = 4;
                addressMask = 0x7FF;
                return;
            }
            if (name.EndsWith(".tcg")) {
                type = FileType.LedMux;
                maxBytesPerLocation = 2;
                addressMask = 0xFF;
                return;
            }
            // Web view files carry no location size or mask, so both stay 0.
            if (name.EndsWith(".wvw")) {
                type = FileType.WebView;
                maxBytesPerLocation = 0;
                addressMask = 0;
                return;
            }
            // .tcx uses the same sizes as .tcg but is typed PhysExpansion.
            if (name.EndsWith(".tcx")) {
                type = FileType.PhysExpansion;
                maxBytesPerLocation = 2;
                addressMask = 0xFF;
                return;
            }            
            // An unmatched name keeps any sig and version taken above, but its size fields stay 0.
            type = FileType.None;
        }

        /// <summary>
        /// Catalogue constructor. Convert.ToInt32 throws FormatException on non-numeric text. The
        /// type strings must match exactly, and an unknown string gives None.
        /// </summary>
        public VelderelFileInfo(string aName, string aVersion, string aSig, string aType) {
            name = aName;
            // If APPDATA is unset, the variable reads as null and the path starts with
            // "\USBUpdater\".
            fullPath = Environment.GetEnvironmentVariable("APPDATA") + "\\USBUpdater\\" + aName;
            version = Convert.ToInt32(aVersion);
            sig = aSig;
            if (aType == "Firmware")
                type = FileType.Primary;
            else if (aType == "FPGA")
                type = FileType.LedMux;
            else if (aType == "LED Mux FPGA")
                type = FileType.PhysExpansion;
            else if (aType == "Web View")
                type = FileType.WebView;
            else
                type = FileType.None;

            // The type is chosen first, and the extension then picks the sizes. A Primary file
            // that is neither .velderel nor .a32 gets 4 and 0x1FFF, as .p32 does in the name
            // constructor. WebView and None keep 0 and 0.
            if (type == FileType.Primary) {
                if (name.EndsWith(".velderel")) {
                    maxBytesPerLocation = 3;
                    addressMask = 0x3ff;
                }
                else if (name.EndsWith(".a32")) {
                    maxBytesPerLocation = 4;
                    addressMask = 0x7ff;
                }
                else {
                    maxBytesPerLocation = 4;
                    addressMask = 0x1FFF;
                }
            }
            else if (type == FileType.LedMux) {
                maxBytesPerLocation = 2;
                addressMask = 0xFF;
            }
            else if (type == FileType.PhysExpansion) {
                // Here .e32 gets 4 bytes and mask 0x1FFF. Any other PhysExpansion name gets 2 and
                // 0xFF.
                if (name.EndsWith(".e32")) {
                    maxBytesPerLocation = 4;
                    addressMask = 0x1FFF;
                }
                else {
                    maxBytesPerLocation = 2;
                    addressMask = 0xFF;
                }
            }
        }

        /// <summary>
        /// No resources are held, so this only gives subclasses a place to override.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposing) return;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// It has no constructor, so all four strings start as null.
    /// </summary>
    public class IxlaDorInfo : IDisposable {
        public string platform;
        public string version;
        public string inc;
        public string archive;
        
        

        protected virtual void Dispose(bool disposing) {
            if (!disposing) return;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class VelderelDeviceInfo : IDisposable {
        public string name;
        public string type;
        public int updaterIncRequired;
        public int autoUpdate;
        public int newResetSince;
        public string sig;
        public List<VelderelFileInfo> files;
        public List<VelderelFileInfo> betas; 
        public string stickerText;

        /// <summary>
        /// The lists start empty so that callers can add and search without null checks. The other
        /// strings start null and the ints start at 0.
        /// </summary>
        public VelderelDeviceInfo() {
            files = new List<VelderelFileInfo>();
            betas = new List<VelderelFileInfo>();
            stickerText = "Unknown";
        }

        /// <summary>
        /// Scans files linearly and returns the first entry whose type equals the argument, or
        /// null. betas are never searched. Because aliases share values, Firmware finds Primary
        /// files. For example, types [LedMux, Primary, Primary] asked for Primary return index 1.
        /// </summary>
        public VelderelFileInfo fileInfoForType(FileType type) {
            VelderelFileInfo result = null;
            var i = 0;
            // The guard keeps files[0] from being read on an empty list. The loop ends on a match
            // or when i reaches Count.
            if (0 < files.Count) {
                while (result == null) {
                    if (files[i].type == type) {
                        result = files[i];
                    }
                    i++;
                    if (i >= files.Count) break;
                }
            }
            return result;
        }
        
        protected virtual void Dispose(bool disposing) {
            if (!disposing) return;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Holds printer settings. The constructor copies all six values as given and does no checking.
    /// </summary>
    public class PrinterInfo {
        public string type;
        public string shareName;
        public string separatorsBegin;
        public string separatorsEnd;
        public int xAlign;
        public int yAlign;

        public PrinterInfo(string type, string shareName, string separatorsBegin, string separatorsEnd, int xAlign, int yAlign) {
            this.type = type;
            this.shareName = shareName;
            this.separatorsBegin = separatorsBegin;
            this.separatorsEnd = separatorsEnd;
            this.xAlign = xAlign;
            this.yAlign = yAlign;
          }
    };
}
