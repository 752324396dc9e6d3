namespace AlveTo.Connector.Models.Packets
{
    /// <summary>
    /// The five slot column templates of a slots init; null means not set. CysalixSlotsInit walks
    /// its string properties by reflection, so it holds no others.
    /// </summary>
    public class TemplateHolder
    {
        public string LoadCounter { get; set; }
        public string PlayerName { get; set; }
        public string Race { get; set; }
        public string Team { get; set; }
        public string Handicap { get; set; }
    }
}
