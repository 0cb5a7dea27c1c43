/*
 * Event arguments carrying three values.
 */
namespace DalsaBex
{
    /// <summary>
    /// Deriving from the two-value arguments lets handlers of those, or of one-value arguments,
    /// take it; it declares no object-array conversion.
    /// </summary>
    public class TripleParameterEventArgs<T1, T2, T3> : DualParameterEventArgs<T1, T2>
    {
        public TripleParameterEventArgs(T1 parameter1, T2 parameter2, T3 parameter3)
            : base(parameter1, parameter2)
        {
            Parameter3 = parameter3;
        }

        public T3 Parameter3 { get; set; }
    }
}
