/*
 * A plain data holder for a name and an age, with no behaviour.
 */
namespace AlveTo.Gui
{
    public class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }
    }
}
