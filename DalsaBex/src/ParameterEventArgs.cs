/*
 * Event arguments carrying one value. A value converts implicitly to its arguments, so a raise can
 * pass the value alone.
 */
using System;

namespace DalsaBex
{
    public class ParameterEventArgs<T> : EventArgs
    {
        public ParameterEventArgs(T parameter1)
        {
            Parameter1 = parameter1;
        }

        public T Parameter1 { get; set; }

        public static implicit operator ParameterEventArgs<T>(T parameter1)
        {
            return new ParameterEventArgs<T>(parameter1);
        }
    }
}
