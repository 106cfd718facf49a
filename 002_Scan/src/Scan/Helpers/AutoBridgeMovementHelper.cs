/*
 * Start resets the state and issues a new sequence number. Each Do call then takes one height
 * reading and either ends the run or makes one timed bridge move. After a move it issues a further
 * number, so the next usable reading reflects the new position. Do returns true once the run has
 * ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.PropertyInterface;

namespace Scan.Helpers;

// Steps the bridge until the chosen lasers' average height is within FinalLimit (mm), learning the bridge's
// speed from each step; Do acts only on readings tagged with the sequence number set after the last step.
public class AutoBridgeMovementHelper
{
    public const float FinalLimit = 1f;
    private const int MaxSteps = 20;

    private ushort sequenceNumber;
    private bool running;
    private int steps;
    private float msPerMm;
    private float? lastHeightMm;
    private int lastStepMs;

    public async Task Start(ScannerInterface scanner)
    {
        this.running = true;
        this.steps = 0;
        // The run starts from an estimate of 20 ms of movement per mm, refined after each step.
        this.msPerMm = 20f;
        this.lastHeightMm = null;
        await this.NextSequenceNumber(scanner).ConfigureAwait(true);
    }

    public async Task<bool> Do(ScannerInterface scanner, ushort sequenceNumber, HeightData[] heightData, List<int> lasers)
    {
        if (!this.running)
        {
            return true;
        }

        List<int> trusted = lasers.Where(x => heightData[x].Trusted).ToList();
        // A reading from an older sequence number, or with no trusted laser, is ignored and the
        // run goes on.
        if (sequenceNumber != this.sequenceNumber || trusted.Count == 0)
        {
            return false;
        }

        float heightMm = UnitsHelper.ChangeUnits(trusted.Average(x => heightData[x].HeightInch), UnitType.inch, UnitType.mm);
        // steps is incremented after the comparison, so once 20 moves have been made the run ends
        // without moving again.
        if (Math.Abs(heightMm) <= FinalLimit || this.steps++ == MaxSteps)
        {
            this.running = false;
            return true;
        }

        if (this.lastHeightMm is float last && Math.Abs(last - heightMm) > FinalLimit)
        {
            // The speed is relearned only from changes above FinalLimit: 200 ms spent moving from
            // 10 mm to 4 mm gives 200 / 6 ≈ 33 ms per mm.
            this.msPerMm = this.lastStepMs / Math.Abs(last - heightMm);
        }

        BridgeMoveType move = heightMm > 0 ? BridgeMoveType.TowardsTop : BridgeMoveType.TowardsBottom;
        // At 20 ms per mm, 5 mm gives a 100 ms step; a step is never shorter than 1 ms.
        int stepMs = Math.Max(1, (int)(Math.Abs(heightMm) * this.msPerMm));
        this.lastHeightMm = heightMm;
        this.lastStepMs = stepMs;

        // The bridge is stopped explicitly after the delay, even when it was given a timeout.
        await scanner.MoveBridge(move, timeoutMs: scanner.IsBridgeMovementTimeoutSupported ? stepMs : 0).ConfigureAwait(true);
        await Task.Delay(stepMs).ConfigureAwait(true);
        await scanner.MoveBridge(BridgeMoveType.Stop).ConfigureAwait(true);
        if (this.running)
        {
            await this.NextSequenceNumber(scanner).ConfigureAwait(true);
        }

        // Stop may have been called during the awaits, and true is then returned.
        return !this.running;
    }

    public void Stop() => this.running = false;

    private async Task NextSequenceNumber(ScannerInterface scanner)
    {
        this.sequenceNumber++;
        await scanner.SetSequenceNumber(this.sequenceNumber).ConfigureAwait(true);
    }
}
