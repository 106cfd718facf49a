// Stands in for the maker's task engine (TELSALIA.Logic.TaskWrapper), which can't be had:
// the results of property reads and error-text look-ups, and the checks on engine results.
namespace TELSALIA.Logic.TaskWrapper.Property
{
    using Ctx.Errors;

    public record PropertyValueResult<T>(CtxResult Result, T Value);

    public record PropertyEnumerationResult<T>(CtxResult Result, List<T>? Hardcoded, List<string>? Localized);

    public record PropertyInfoResult(CtxResult Result, PropertyInfo Info);

    public record PropertyInfo(bool writable);
}

namespace TELSALIA.Logic.TaskWrapper.ErrorTexts
{
    public record ErrorText(string English, string Localized);
}

namespace TELSALIA.Logic.TaskWrapper.ExtensionMethods
{
    using Ctx.Errors;
    using GALRETIA_Errors;

    public static class CtxResultChecks
    {
        public static bool IsCancel(this CtxResult result) => result.Code == TaskErrors.Cancelled.Code;

        public static bool IsCommunicationError(this CtxResult result) => result.Code == TaskErrors.NoDevice.Code;
    }
}
