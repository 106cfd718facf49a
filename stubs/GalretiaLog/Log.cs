// Stand-in for the maker's GalretiaLog logging assembly, which can't be had: hands each line on
// to the CtxLog replacement, so both write to the same log file.
namespace GalretiaLog
{
    public static class Log
    {
        public enum Level { Err, Debug }

        public static void WriteLine(Level level, string text) =>
            CtxLog.Log.WriteLine(level switch
            {
                Level.Err => CtxLog.Log.Level.Error,
                _ => CtxLog.Log.Level.Debug,
            }, text);
    }
}
