/*
 * Awaits a task with onCancel registered on the token, so a cancel during the task starts
 * onCancel; the registration ends when the task completes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ctx.Errors;

namespace Scan.Helpers;

public static class CancellationHelper
{
    public static async Task<CtxResult> DoTask(Func<Task<CtxResult>> task, Func<Task<CtxResult>> onCancel, CancellationToken cancellationToken = default)
    {
        using var registration = cancellationToken.Register(async () => await onCancel().ConfigureAwait(true));

        return await task().ConfigureAwait(true);
    }
}
