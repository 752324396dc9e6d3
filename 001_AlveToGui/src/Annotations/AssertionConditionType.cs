/*
 * Lists the four assertion condition kinds, fixed at the values zero to three.
 */
#pragma warning disable IDE1006 // Benennungsstile
namespace AlveTo.Gui.Annotations {
    public enum AssertionConditionType {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3,
    }
}
#pragma warning restore IDE1006 // Benennungsstile
