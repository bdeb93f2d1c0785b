/*
 * ShowParentalControl is a void call; AgeConfirmed is raised as a separate event.
 */
using System;

namespace QuaroLor
{
    public interface IParentalControl
    {
        void ShowParentalControl();
        event Action AgeConfirmed;
    }
}
