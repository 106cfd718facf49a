// Stands in for the maker's task engine (Ctx.Errors and GALRETIA_Errors), which can't be had:
// the engine's result code (module and value), its error categories and the engine's error texts.
namespace Ctx.Errors
{
    public enum CtxErrorCategory { Error, Critical, Disposed }

    public readonly record struct CtxResult(uint Code, CtxErrorCategory Category = CtxErrorCategory.Error)
    {
        public static CtxResult OK => default;

        public ushort Module => (ushort)(Code >> 16);

        public ushort Value => (ushort)Code;

        public bool IsOK() => Code == 0;

        public static CtxResult Create(ushort module, ushort value, CtxErrorCategory category) => new((uint)(module << 16 | value), category);

        public override string ToString() => $"{Module}-{Value}";
    }

    public static class CtxLogicErrors
    {
        public const ushort Module = 41;

        public enum CtxLogicErrorValue { cancelled = 1, Cancel, CalibrateSP_LoadPaper, Email_FailedToSend, ExportAborted, NoImageData }

        public static CtxResult CreateCtxResult(CtxLogicErrorValue value) => CtxResult.Create(Module, (ushort)value, CtxErrorCategory.Error);
    }

    public static class CtxCoreErrors
    {
        public const ushort ObjectBeingDisposed = 1;
    }

    public static class ArtScanner
    {
        public static class ClaseId
        {
            public const ushort DataSRC_INIT = 42;
        }
    }
}

namespace GALRETIA_Errors
{
    using Ctx.Errors;

    public static class TaskErrors
    {
        public const ushort Module = 40;

        private static readonly Dictionary<uint, string> texts = [];

        public static readonly CtxResult NotInitialized = Add(1, "The task engine has not been initialised.");
        public static readonly CtxResult NotSupported = Add(2, "The property, command or format is not supported.");
        public static readonly CtxResult InvalidValue = Add(3, "The value is not valid here.");
        public static readonly CtxResult NoDevice = Add(4, "No scanner answers.");
        public static readonly CtxResult FileError = Add(5, "The file could not be read or written.");
        public static readonly CtxResult Cancelled = Add(CtxResult.Create(ArtScanner.ClaseId.DataSRC_INIT, CtxCoreErrors.ObjectBeingDisposed, CtxErrorCategory.Disposed), "The transfer was cancelled.");

        private static CtxResult Add(ushort value, string text) => Add(CtxResult.Create(Module, value, CtxErrorCategory.Error), text);

        private static CtxResult Add(CtxResult result, string text)
        {
            texts[result.Code] = text;
            return result;
        }

        public static string Text(CtxResult result) =>
            texts.TryGetValue(result.Code, out var text) ? text
            : result.Module == CtxLogicErrors.Module ? ((CtxLogicErrors.CtxLogicErrorValue)result.Value).ToString().Replace('_', ' ')
            : $"Error {result}";
    }
}
