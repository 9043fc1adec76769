/*
 * Defines the library's exception types and turns engine return codes, file names and loading
 * error kinds into readable messages. The base type takes a plain message, a format with
 * arguments, or an inner exception. ProcessException keeps the return code as an EReturnCode so
 * handlers can branch on it, and ConverterException reuses its message mapping. The three
 * out-of-memory types derive from OutOfMemoryException instead. A handler for PhotomatixException
 * therefore never catches them, while a handler for OutOfMemoryException does. Messages come
 * either from LocalText or from format texts written inline.
 */
using System;

namespace Photomatix.Misc.Exceptions
{
    /// <summary>
    /// Errors of the library. Not a SystemException: code that catches SystemException lets
    /// these through.
    /// </summary>
    public class PhotomatixException : Exception
    {
        public PhotomatixException(string message) : base(message) { }

        /// <summary>
        /// The text passes through string.Format. A placeholder beyond the end of args, or a stray
        /// brace, throws FormatException while the exception is being built. A call with only a
        /// string binds to the plain-message overload, so braces in that text stay as written.
        /// </summary>
        public PhotomatixException(string format, params object[] args) : base(string.Format(format, args)) { }

        public PhotomatixException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>An engine call returned an error code.</summary>
    public class ProcessException : PhotomatixException
    {
        /// <summary>
        /// OutOfMemory gets the shared memory text, and any other code is printed. For example, 5
        /// gives "The processing failed (error 5).". The cast to EReturnCode keeps the number even
        /// when no member matches it.
        /// </summary>
        public ProcessException(int returnCode)
            : base(returnCode == (int)EReturnCode.OutOfMemory ? LocalText.TextMsgOutOfMemory
                       : string.Format("The processing failed (error {0}).", returnCode))
        {
            ReturnCode = (EReturnCode)returnCode;
        }

        public EReturnCode ReturnCode { get; private set; }
    }

    /// <summary>A conversion of the batch converter failed.</summary>
    public class ConverterException : ProcessException
    {
        public ConverterException(int returnCode) : base(returnCode) { }
    }

    public class XmpSettingsException : PhotomatixException
    {
        /// <summary>
        /// The text puts the method first, then the file, then the code. For example, (3, "a.xmp",
        /// 2) reads "Can't read the settings of method 2 from a.xmp (error 3).".
        /// </summary>
        public XmpSettingsException(int returnCode, string fileName, int method)
            : base("Can't read the settings of method {0} from {1} (error {2}).", method, fileName, returnCode) { }
    }

    public class UknownFileTypeException : PhotomatixException
    {
        public UknownFileTypeException(string message) : base(message) { }
    }

    public class CantOpenHdrException : PhotomatixException
    {
        public enum ExceptionLocation
        {
            PhotomatixLibTone,
            PhotomatixLibRaw,
            PhotomatixLibHdr,
            LOADING_FROM_DISK,
            LOADING_FROM_MEMORY
        }

        /// <summary>
        /// The location is printed by its member name. For example, (4, LOADING_FROM_DISK) reads
        /// "Can't open the HDR image (error 4, LOADING_FROM_DISK).".
        /// </summary>
        public CantOpenHdrException(int returnCode, ExceptionLocation location)
            : base("Can't open the HDR image (error {0}, {1}).", returnCode, location) { }
    }

    /// <summary>An image can't be opened, or doesn't go with the others of its set.</summary>
    public class CantOpenImageException : PhotomatixException
    {
        public enum ELoadingImageError
        {
            Other,
            NotPhotoshopFile,
            DNGFileWithoutPreview,
            TIFFInFloatingPointFormat,
            RAW,
            Tiff16FPUnsupported,
            ClashedDepth,
            ClashedColorSpace,
            ClashedFormat,
            HdrBatchOfFPSupported
        }

        /// <summary>The arguments fill the error's text: the file names, and depths for ClashedDepth.</summary>
        public CantOpenImageException(ELoadingImageError error, params object[] args)
            : base(GetText(error), args) { }

        /// <summary>
        /// With an inner exception the text is passed on without formatting, so its placeholders
        /// stay literal. For example, Other reads "Can't open {0}.".
        /// </summary>
        public CantOpenImageException(ELoadingImageError error, Exception inner)
            : base(GetText(error), inner) { }

        /// <summary>
        /// Other and any value without a case get the default text. Each text needs as many
        /// arguments as its highest placeholder plus one. ClashedDepth needs four, in the order
        /// name, depth, name, depth, so ("a.tif", 8, "b.tif", 16) reads "a.tif has 8 bits per
        /// channel, but b.tif has 16.". Texts without placeholders ignore any arguments they are
        /// given.
        /// </summary>
        private static string GetText(ELoadingImageError error)
        {
            switch (error)
            {
                case ELoadingImageError.NotPhotoshopFile: return "{0} is not a Photoshop file.";
                case ELoadingImageError.DNGFileWithoutPreview: return "{0} is a DNG file without a preview image.";
                case ELoadingImageError.TIFFInFloatingPointFormat: return "{0} is a TIFF file in a format that can't be read.";
                case ELoadingImageError.RAW: return "The raw file can't be converted.";
                case ELoadingImageError.Tiff16FPUnsupported: return "{0} is a 16-bit floating-point TIFF file, which isn't supported.";
                case ELoadingImageError.ClashedDepth: return "{0} has {1} bits per channel, but {2} has {3}.";
                case ELoadingImageError.ClashedColorSpace: return "{0} and {1} have different numbers of colour channels.";
                case ELoadingImageError.ClashedFormat: return "{0} and {1} are in different file formats.";
                case ELoadingImageError.HdrBatchOfFPSupported: return "Only one 32-bit image can be processed at a time.";
                default: return "Can't open {0}.";
            }
        }
    }

    /// <summary>Out of memory while reducing chromatic aberrations.</summary>
    public class OutOfMemoryHdrGenerationReduceCA : OutOfMemoryException
    {
        /// <summary>
        /// These take no arguments, so every instance carries the same fixed text. The deghosting
        /// one below uses a text that also suggests running without ghost removal.
        /// </summary>
        public OutOfMemoryHdrGenerationReduceCA() : base(LocalText.TextMsgOutOfMemory) { }
    }

    /// <summary>Out of memory while reducing noise.</summary>
    public class OutOfMemoryHdrGenerationReduceNoise : OutOfMemoryException
    {
        public OutOfMemoryHdrGenerationReduceNoise() : base(LocalText.TextMsgOutOfMemory) { }
    }

    /// <summary>Out of memory while removing ghosts.</summary>
    public class OutOfMemoryHdrGenerationDeghost : OutOfMemoryException
    {
        public OutOfMemoryHdrGenerationDeghost() : base(LocalText.TextMsgOutOfMemoryDeghosting) { }
    }
}
