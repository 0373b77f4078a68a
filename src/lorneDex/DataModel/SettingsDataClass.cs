/*
 * Carries time-entry options (time increment, decimal time, timer use, multiple timers) plus NN2
 * flags for user, client, ref and act, and nn2Instead.
 */
namespace lorneDex.DataModel
{
    public class SettingsDataClass
    {
        public int timeIncrement { get; set; }
        public bool decimalTime { get; set; }
        public bool multipleTimer { get; set; }
        public bool useTimer { get; set; }
        public bool userNN2 { get; set; }
        public bool clientNN2 { get; set; }
        public bool refNN2 { get; set; }
        public bool actNN2 { get; set; }
        public bool nn2Instead { get; set; }
    }
}
