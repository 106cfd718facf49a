/*
 * Sends bridge movement commands to the scanner, either directly or through a one-slot queue that
 * keeps only the newest request. QueueMoveBridge stores the command and, if no sender loop is
 * running, starts one on the thread pool. That loop pops and sends commands until the slot is
 * empty, then clears the running flag in the same locked step. A SemaphoreSlim with count one
 * guards both the stored command and the running flag. Demo scanners skip the device and report
 * success after half a second.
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

public class MoveBridgeHelper : IDisposable
{
    private struct MoveBridgeCommand
    {
        public BridgeMoveType Move { get; set; }
        public int Position { get; set; }
        public int Speed { get; set; } 
        public int TimeoutMs { get; set; }
    }

    private readonly ScannerInterface scanner;

    /// <summary>
    /// Count one makes this a mutex, and SemaphoreSlim is not reentrant, so code holding it must
    /// not call another method that waits on it.
    /// </summary>
    private readonly SemaphoreSlim semaphore;

    /// <summary>
    /// Holds at most one pending command. A newer one overwrites it, so a move queued while another
    /// is being sent can be replaced before it runs.
    /// </summary>
    private MoveBridgeCommand? storedCommand = null;

    /// <summary>
    /// True while a SendCommands loop owns the queue; it is changed only while the semaphore is
    /// held.
    /// </summary>
    private bool isRunning = false;

    public MoveBridgeHelper(ScannerInterface scanner)
    {
        this.scanner = scanner;
        
        semaphore = new SemaphoreSlim(1, 1);
    }
    public void Dispose()
    {
        semaphore.Dispose();

        GC.SuppressFinalize(this);
    }

    public async Task<CtxResult> MoveBridge(BridgeMoveType move, int position, int speed, int timeoutMs)
    {
        Log.WriteLine($"Sending, move: {move}, position: {position}, speed: {speed}, timeoutMs: {timeoutMs}");

        try
        {
            if (scanner.IsDemoScanner)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(500));
                return CtxResult.OK;
            }

            switch (move)
            {
                case BridgeMoveType.Stop:
                    return await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.BridgeStop);
                case BridgeMoveType.TowardsTop:
                    return await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.BridgeTowardsTop, speed, timeoutMs);
                case BridgeMoveType.TowardsBottom:
                    return await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.BridgeTowardsBottom, speed, timeoutMs);
                case BridgeMoveType.TowardsPosition:
                    return await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.BridgeTowardsPosition, speed, position, timeoutMs);
                case BridgeMoveType.ToPosition:
                    // ToPosition passes a timeout of 0 rather than timeoutMs, then waits for the
                    // device to report the move done.
                    return await MoveToPosition(position, speed, 0);
                default:
                    Log.WriteLine(Log.Level.Error, string.Format(Culture.NeutralCulture, "Unknown move command ({0}).", move));
                    // Unknown values are logged and handled as Stop.
                    goto case BridgeMoveType.Stop;
            }
        }
        finally
        {
            Log.WriteLine($"Sent, move: {move}, position: {position}, speed: {speed}, timeoutMs: {timeoutMs}");
        }
    }

    private async Task<CtxResult> MoveToPosition(int position, int speed,  int timeoutMs)
    {
        const int pauseMs = 100;

        var moveResult = await scanner.SendCommand(TELSALIA.Logic.TaskWrapper.Scanner.ScannerCommandType.BridgeToPosition, speed, position, timeoutMs);

        // Polling starts only if the command succeeded and ends when the sensor flags show
        // BridgeMovementDone. The initial command's result is what gets returned.
        while (moveResult.IsOK())
        {
            await Task.Delay(TimeSpan.FromMilliseconds(pauseMs)); // Don't spam device

            var status = await scanner.GetSensor97Flags();
            
            if (status.HasFlag(Sensor97Type.BridgeMovementDone))
                break;
        }

        return moveResult;
    }

    public async Task QueueMoveBridge(BridgeMoveType move, int position, int speed, int timeoutMs)
    {
        MoveBridgeCommand command = new()
        {
            Move = move,
            Position = position,
            Speed = speed,
            TimeoutMs = timeoutMs
        };

        await StoreCommand(command);

        // The previous flag comes back. True means a loop is already running and will pick up the
        // stored command, so no second loop starts. Example: calls A, B, C in quick succession
        // start one loop; after sending A it pops C, because C overwrote B.
        if (await ExchangeIsRunning(true))
            return;

        // Not awaited, so the caller returns before the move is sent.
        _ = Task.Run(async () =>
        {
            await SendCommands();
        });
    }

    private async Task StoreCommand(MoveBridgeCommand command)
    {
        await semaphore.WaitAsync();

        Log.WriteLine($"Stored, move: {command.Move}, position: {command.Position}, speed: {command.Speed}, timeoutMs: {command.TimeoutMs}");

        storedCommand = command;

        semaphore.Release();
    }

    private async Task<bool> ExchangeIsRunning(bool val)
    {
        await semaphore.WaitAsync();

        var result = isRunning;
        isRunning = val;

        semaphore.Release();

        return result;
    }

    private async Task<MoveBridgeCommand?> PopCommandOrStopRunning()
    {
        await semaphore.WaitAsync();

        var result = storedCommand;
        storedCommand = null;
        // The flag is cleared in the same locked step that finds the slot empty. A command stored
        // right after therefore sees isRunning false and starts a new loop instead of being left
        // unsent.
        if (result == null)
            isRunning = false;

        semaphore.Release();

        return result;
    }

    private async Task SendCommands()
    {
        while (true)
        {
            var command = await PopCommandOrStopRunning();
            if (command == null) // All queued commands has been sent, stop here
                return;

            await MoveBridge(command.Value.Move, command.Value.Position, command.Value.Speed, command.Value.TimeoutMs);
        }
    }
}
