namespace lorneDex.DataModel
{
    /// <summary>
    /// Fields shared by the name records (users, clients, activities): nicknames, full name and
    /// the twenty rate levels as text.
    /// </summary>
    public class NameBaseDataClass : BaseDataClass
    {
        public string NN1 { get; set; }
        public string NN2 { get; set; }
        public string NAME { get; set; }
        public string R1 { get; set; }
        public string R2 { get; set; }
        public string R3 { get; set; }
        public string R4 { get; set; }
        public string R5 { get; set; }
        public string R6 { get; set; }
        public string R7 { get; set; }
        public string R8 { get; set; }
        public string R9 { get; set; }
        public string R10 { get; set; }
        public string R11 { get; set; }
        public string R12 { get; set; }
        public string R13 { get; set; }
        public string R14 { get; set; }
        public string R15 { get; set; }
        public string R16 { get; set; }
        public string R17 { get; set; }
        public string R18 { get; set; }
        public string R19 { get; set; }
        public string R20 { get; set; }
    }
}
