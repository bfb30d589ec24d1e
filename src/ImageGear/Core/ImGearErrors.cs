using System;

namespace ImageGear.Core
{
    /// <summary>Error codes.</summary>
    public enum ImGearErrorCodes
    {
        /// <summary>An argument is not valid.</summary>
        BADARGUMENT = 1,
        /// <summary>A value is not valid.</summary>
        BADVALUE,
        /// <summary>The external (PDF engine) library reported an error.</summary>
        EXTERNAL,
        /// <summary>The file or data is not valid.</summary>
        FILEINVALID,
        /// <summary>The PDF registry (engine or converter) could not be found.</summary>
        PDFCantFindRegistry,
        /// <summary>PDF support is not licensed.</summary>
        PDFNotSupported,
        /// <summary>A component could not be started.</summary>
        UnableToStart
    }

    /// <summary>The exception thrown by ImageGear.</summary>
    public class ImGearException : Exception
    {
        /// <summary>Creates an exception with a code and a message.</summary>
        public ImGearException(ImGearErrorCodes errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>Gets the error code.</summary>
        public ImGearErrorCodes ErrorCode { get; }

        /// <summary>Throws an <see cref="ImGearException"/> with a code and a message formatted with the arguments.</summary>
        public static void ThrowError(ImGearErrorCodes errorCode, string message = null, params object[] args)
        {
            if (message == null)
                message = errorCode.ToString();
            else if (args.Length > 0)
                message = string.Format(message, args);
            throw new ImGearException(errorCode, message);
        }
    }

    /// <summary>Reports warnings to the application.</summary>
    public static class ImGearWarning
    {
        /// <summary>The application's warning handler; no warning is reported while it is null.</summary>
        public static Action<ImGearErrorCodes, string> AddWarning;

        /// <summary>Reports a warning to <see cref="AddWarning"/> when it is set.</summary>
        public static void Report(ImGearErrorCodes code, string message)
        {
            Action<ImGearErrorCodes, string> handler = AddWarning;
            if (handler != null)
                handler(code, message);
        }
    }
}
