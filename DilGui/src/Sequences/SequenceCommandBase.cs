using System;

namespace DilGui.Sequences
{
    /// <summary>
    /// Base for the dil sequence commands. In each derived class, GetFileString and
    /// ParseCommandString must agree on token order, or saved sequences will not reload.
    /// </summary>
    public abstract class SequenceCommandBase
    {
        /// <summary>
        /// Holds the placeholder "(unknown command)" until the derived constructor sets it.
        /// </summary>
        public string Mnemonic;
        public string Toolbar;
        
        // HSeqCmd is initialized with the number of ticks (since 1/1/0001) when this sequence
        // command was generated. It is an internal handle used to track the ordering of
        // sequence commands in the sequence
        public long HMeasure;
        public int HSeqCmd;

        // each sequence command type in the gui's sequence engine will have a unique id
        public abstract int Id { get; }

        /// <summary>
        /// Set once from the constructor argument, with no null check.
        /// </summary>
        protected ISequenceManager SequenceManager;  // MultiVu sequencing functions in this class will have to call some dil specific functions


        // Initialize a newly created derived object with the defaults
        public abstract void InitParams();

        /// <summary>
        /// This string will appear in MultiVu's toolbar
        /// </summary>
        /// <returns>Text to be shown in MultiVu's toolbar for this particular sequence command</returns>
        public abstract string GetToolbarString();

        /// <summary>
        /// Called when a new sequence command is added to the sequence or an existing one is edited
        /// </summary>
        public abstract bool EditSeqCommand();

        /// <summary>
        /// This string will appear in the sequence engine window, in the same row as the 3 letter mnemonic (e.g. "TEM" or "CON")
        /// </summary>
        /// <returns>unformatted string description of the sequence command, this will be parsed into a pretty string when its shown in the sequence</returns>
        public abstract string GetEditorString();

        /// <summary>
        /// I believe this is used when saving the sequence out to a seq file on disk.
        /// The first token will be the unique 3 letter mnemonic (e.g. "TEM" or "CON")
        /// </summary>
        /// <returns>delimited string containing all the properties of the sequence command to be written to the seq file</returns>
        public abstract string GetFileString();

        /// <summary>
        /// This parses the delimited string "cmdStr", returned from the function above, back into the fields of the class
        /// </summary>
        /// <param name="cmdStr">delimited string containing all the properties of the sequence command read from the seq file</param>
        /// <returns></returns>
        public abstract bool ParseCommandString(string cmdStr);

        /// <summary>
        /// Run a sequence measurement that takes data for the magnetostriction or thermal expansion instrument.
        /// </summary>
        public abstract int RunSequenceMeasurement(string szParams);


        /// <summary>
        /// Rather than generate unique IDs for all sequence commands, use the number of ticks since 1/1/0001
        /// </summary>
        protected SequenceCommandBase(ISequenceManager seqMgr)
        {
            Mnemonic = "(unknown command)";
            Toolbar = "(unknown command)";
            HMeasure = 0;
            HSeqCmd = 0;
            SequenceManager = seqMgr;

            // generate an unique id by checking the ticks (this will stutter some because
            // of the way c# groups ticks together (a tick is actually 100 nanosecond intervals)
            var startTicks = DateTime.Now.Ticks;
            // Busy-waits until the clock moves past startTicks, so two commands built back to back
            // on one thread get different handles. The constructor may block for one clock step.
            while (DateTime.Now.Ticks == startTicks)
            {
            } 
            // The cast keeps only the low 32 bits of the tick count.
            HSeqCmd = (int)DateTime.Now.Ticks;
        }
    }
}
