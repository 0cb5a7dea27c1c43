/*
 * Wraps a bool for data binding, exposing the value, its negation and a Visible/Collapsed
 * Visibility for each. It converts implicitly to and from bool.
 */
using System.Windows;

namespace DalsaBex
{
    using System;

    public struct VisualBoolean
    {
        /// <summary>
        /// The two shared instances returned by the bool conversion. Default(VisualBoolean) equals
        /// False.
        /// </summary>
        static readonly VisualBoolean True = new VisualBoolean { isTrue = true };
        static readonly VisualBoolean False = new VisualBoolean { isTrue = false };

        bool isTrue;
        public bool IsTrue
        {
            get { return isTrue; }
        }

        public bool IsFalse
        {
            get { return !IsTrue; }
        }

        public Visibility IsTrueVisibility
        {
            get { return IsTrue ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility IsFalseVisibility
        {
            get { return IsFalse ? Visibility.Visible : Visibility.Collapsed; }
        }

        public static implicit operator VisualBoolean(bool isTrue)
        {
            return isTrue ? True : False;
        }

        public static implicit operator Boolean(VisualBoolean visualBoolean)
        {
            return visualBoolean.isTrue;
        }
    }
}
