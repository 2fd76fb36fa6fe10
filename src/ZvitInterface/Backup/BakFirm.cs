namespace ZvitInterface.Backup
{
    /// <summary>A firm in a backup: EDRPOU, department and name; ORGCODE is its local code once matched.</summary>
    public class BakFirm
    {
        public long? ORGCODE { get; set; }

        public string EDRPOU { get; set; }

        public string Dept { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Dept) ? EDRPOU + " " + Name : EDRPOU + ":" + Dept + " " + Name;
        }
    }
}
