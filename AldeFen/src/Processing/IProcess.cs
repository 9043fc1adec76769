/*
 * Contract for a stoppable processing job with a progress notifier, which reports its end through
 * a ProcessingDoneHandler with the final state.
 */
using Photomatix.Misc;

namespace AldeFen.Processing
{
    public interface IProcess
    {
        void StartProcess(ProcessingDoneHandler callBack);

        void StopProcessing();

        ProgressNotifier ProgressMeter { get; set; }
    }

    public delegate void ProcessingDoneHandler(IProcess process, Photomatix.Misc.EProcessDoneState state);
}
