namespace TelneVo.Data
{
    /// <summary>
    /// A named script that comes with the board; the name is what a list shows.
    /// </summary>
    public class BatchCmd
    {
        public string Name { get; }
        public string Text { get; }

        public BatchCmd(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public override string ToString() => Name;
    }
}
