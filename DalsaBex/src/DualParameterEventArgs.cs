/*
 * Event arguments carrying two values. It derives from the one-value arguments, so a handler of
 * those can take it. A two-item object array converts to it explicitly.
 */
namespace DalsaBex
{
    public class DualParameterEventArgs<T1, T2> : ParameterEventArgs<T1>
    {
        public DualParameterEventArgs(T1 parameter1, T2 parameter2)
            : base(parameter1)
        {
            Parameter2 = parameter2;
        }

        public T2 Parameter2 { get; set; }

        public static explicit operator DualParameterEventArgs<T1, T2>(object[] parameters)
        {
            return new DualParameterEventArgs<T1, T2>((T1)parameters[0], (T2)parameters[1]);
        }
    }
}
