/*
 * Moves the scanner's table through cassette commands, either directly or through a one-slot queue
 * that keeps only the newest request. Before a move to the middle or right, ReloadIfNeeded first
 * sends the table left when the scanner reports that a reload is needed. Long moves run through
 * CancellationHelper.DoTask with a stop action chosen by mode: CassetteStop for normal moves and
 * CassetteStopCommand for moves made while scanning. A SemaphoreHelper guards the stored command
 * and the running flag. Clear empties the slot and waits for the sender loop to end, and
 * WaitForReady polls status until the table is ready, stops moving or the wait is cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ctx.Errors;
using CtxLog;
using TELSALIA.Logic.OS;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.PropertyInterface;

namespace Scan.Helpers;

public class MoveTableHelper : IDisposable
{
    private struct MoveTableCommand
    {
        public TableMoveType Move { get; set; }
        public int Position { get; set; }
    }

    private readonly ScannerInterface scanner;

    /// <summary>
    /// Every read and write of storedCommand and isRunning goes through semaphore.Run.
    /// </summary>
    private readonly SemaphoreHelper semaphore;

    /// <summary>
    /// Single pending slot: a newer queued command replaces one not yet sent.
    /// </summary>
    private MoveTableCommand? storedCommand = null;

    private bool isRunning = false;

    public MoveTableHelper(ScannerInterface scanner)
    {
        this.scanner = scanner;

        semaphore = new SemaphoreHelper();
    }

    public void Dispose()
    {
        semaphore.Dispose();

        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Returns true when the requested move may go ahead. Only middle and right targets can need a
    /// reload. For those, when the status is ReloadNeeded, the table is first moved fully left,
    /// using the while-scanning variant for scanning moves, and the result of that move decides.
    /// </summary>
    private async Task<bool> ReloadIfNeeded(TableMoveType move, CancellationToken cancellationToken)
    {
        switch (move)
        {
            case TableMoveType.ToLeft:
            case TableMoveType.Stop:
            case TableMoveType.ToLeftWhileScanning:
            case TableMoveType.StepLeftWhileScanning:
            case TableMoveType.StepRightWhileScanning:
            case TableMoveType.StopMoveWhileScanning:
                return true;
            case TableMoveType.ToMiddle:
            case TableMoveType.ToRight:
                // Any status other than ReloadNeeded, including one that is not ready, lets the
                // move proceed without the extra move left.
                if (await scanner.GetReadyStatus(IsReadyOptions.AllowMoved) != ReadyStatusType.ReloadNeeded)
                    return true;

                return await scanner.MoveTable(TableMoveType.ToLeft, 0, cancellationToken);
            case TableMoveType.ToMiddleWhileScanning:
            case TableMoveType.ToRightWhileScanning:
                if (await scanner.GetReadyStatus(IsReadyOptions.AllowMoved) != ReadyStatusType.ReloadNeeded)
                    return true;

                return await scanner.MoveTable(TableMoveType.ToLeftWhileScanning, 0, cancellationToken);
            default:
                Log.WriteLine(Log.Level.Error, string.Format(Culture.NeutralCulture, "Unknown move command ({0}).", move));
                // Unknown moves are logged and treated as needing no reload.
                goto case TableMoveType.ToLeft;
        }
    }

    public async Task<bool> MoveTable(TableMoveType move, int position, CancellationToken cancellationToken = default)
    {
        Log.WriteLine($"Sending, move: {move}, position: {position}");

        try
        {
            if (scanner.IsDemoScanner)
            {
                // The token goes to Task.Delay, so cancelling here throws TaskCanceledException
                // out of this method instead of returning false.
                await Task.Delay(TimeSpan.FromMilliseconds(500), cancellationToken); // Make delay cancellable
                return true;
            }

            if (!await ReloadIfNeeded(move, cancellationToken))
                return false;

            if (cancellationToken.IsCancellationRequested) // OK to stop here (not started moving yet)
                return false;

            // Stop sends CassetteStop and is the cancel action for ordinary moves;
            // StopCommand_Hardware sends CassetteStopCommand and is used for moves made while
            // scanning.
            async Task<CtxResult> Stop()
            {
                return await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.CassetteStop);
            }

            async Task<CtxResult> StopCommand_Hardware()
            {
                return await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.CassetteStopCommand);
            }

            switch (move)
            {
                case TableMoveType.ToLeft:
                    // DoTask is given the move, its matching stop action and the token. Only
                    // whether its result IsOK() reaches the caller.
                    return (await CancellationHelper.DoTask(
                        async () => await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.CassetteToLeft),
                        Stop,
                        cancellationToken
                    )).IsOK();
                case TableMoveType.ToMiddle:
                    return (await CancellationHelper.DoTask(
                        async () => await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.CassetteToPosition, scanner.CenterTablePosition),
                        Stop,
                        cancellationToken
                    )).IsOK();
                case TableMoveType.ToRight:
                    return (await CancellationHelper.DoTask(
                        async () => await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.CassetteToRight),
                        Stop,
                        cancellationToken
                    )).IsOK();
                // Stop and the step moves are sent directly, without a cancel action.
                case TableMoveType.Stop:
                    return (await Stop()).IsOK();
                case TableMoveType.StopMoveWhileScanning:
                    return (await StopCommand_Hardware()).IsOK();
                case TableMoveType.ToLeftWhileScanning:
                    return (await CancellationHelper.DoTask(
                        async () => await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.CassetteToLeftWhileScanning),
                        StopCommand_Hardware,
                        cancellationToken
                    )).IsOK();
                case TableMoveType.ToMiddleWhileScanning:
                    return (await CancellationHelper.DoTask(
                        async () => await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.CassetteToPositionWhileScanning, scanner.CenterTablePosition),
                        StopCommand_Hardware,
                        cancellationToken
                    )).IsOK();
                case TableMoveType.ToRightWhileScanning:
                    return (await CancellationHelper.DoTask(
                        async () => await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.CassetteToRightWhileScanning),
                        StopCommand_Hardware,
                        cancellationToken
                    )).IsOK();
                case TableMoveType.StepRightWhileScanning:
                    return (await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.CassetteStepRightWhileScanning)).IsOK();
                case TableMoveType.StepLeftWhileScanning:
                    return (await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.CassetteStepLeftWhileScanning)).IsOK();
                default:
                    Log.WriteLine(Log.Level.Error, string.Format(Culture.NeutralCulture, "Unknown move command ({0}).", move));
                    // Unknown moves are logged and handled as Stop.
                    goto case TableMoveType.Stop;
            }
        }
        finally
        {
            Log.WriteLine($"Sent, move: {move}, position: {position}");
        }
    }
    /// <summary>
    /// Polls every 100 ms while the scanner reports moving. Returns true once it is ready; returns
    /// false when it is neither ready nor moving, or when cancellation is seen at the top of the
    /// loop.
    /// </summary>
    public async Task<bool> WaitForReady(CancellationToken cancellationToken = default)
    {
        const int pauseMs = 100;

        Log.WriteLine("Enter");
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                var status = await scanner.GetOriginalStatus(true);

                // On scanners that support manual loading, a moved table still counts as ready.
                var readyAllowMoved = scanner.IsManualLoadSupported ? IsReadyOptions.AllowMoved : IsReadyOptions.None;

                if (status.IsReady(readyAllowMoved))
                    return true;

                if (status.IsMoving())
                {
                    Thread.Sleep(pauseMs); // Don't spam device
                    continue;
                }

                Log.WriteLine(Log.Level.Error, $"Stop waiting, status: {status}");
                return false;
            }

            return false;
        }
        finally
        {
            Log.WriteLine("Exit");
        }
    }

    public async Task QueueMoveTable(TableMoveType move, int position)
    {
        MoveTableCommand command = new()
        {
            Move = move,
            Position = position,
        };

        await StoreCommand(command);

        // True means a sender loop is already active and will take the stored command. Otherwise a
        // new loop is started and not awaited.
        if (await ExchangeIsRunning(true))
            return;

        _ = Task.Run(async () =>
        {
            await SendCommands();
        });
    }

    /// <summary>
    /// Drops any pending command, then polls every 100 ms until the sender loop has cleared
    /// isRunning, so a move already being sent has finished when this returns. A move queued during
    /// the wait keeps the loop, and this wait, going longer.
    /// </summary>
    public async Task Clear()
    {
        await semaphore.Run(() =>
        {
            storedCommand = null;
        });

        while (true)
        {
            if (!await semaphore.Run(() => isRunning))
                break;
          
            await Task.Delay(100); // Don't spam device
        }
    }

    private async Task StoreCommand(MoveTableCommand command)
    {
        await semaphore.Run(() =>
        {
            Log.WriteLine($"Stored, move: {command.Move}, position: {command.Position}");

            storedCommand = command;
        });
    }

    private async Task<bool> ExchangeIsRunning(bool val)
    {
        return await semaphore.Run(() =>
        {
            var result = isRunning;
            isRunning = val;

            return result;
        });
    }

    private async Task<MoveTableCommand?> PopCommandOrStopRunning()
    {
        return await semaphore.Run(() =>
        {
            var result = storedCommand;

            storedCommand = null;
            // The flag is cleared in the same locked step that finds the slot empty. A command
            // stored right after therefore starts a new loop instead of being left behind.
            if (result == null)
                isRunning = false;

            return result;
        });
    }

    private async Task SendCommands()
    {
        while (true)
        {
            var command = await PopCommandOrStopRunning();
            if (command == null) // All queued commands has been sent, stop here
                return;

            // Queued moves use the default token, so once sent they are not cancelled; Clear
            // removes only moves not yet started.
            await MoveTable(command.Value.Move, command.Value.Position);
        }
    }
}
