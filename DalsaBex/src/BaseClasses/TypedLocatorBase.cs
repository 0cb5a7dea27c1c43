/*
 * Gives a locator its repository: in a design tool it creates TDesignTimeRepository, otherwise
 * TRunTimeRepository, each through its parameterless constructor.
 */
using System.ComponentModel;
using DalsaBex.Interfaces;

namespace DalsaBex.BaseClasses
{
    public class TypedLocatorBase<TDesignTimeRepository, TRunTimeRepository> : ApplicationServiceLocatorBase 
        where TDesignTimeRepository : IBaseRepository, new()
        where TRunTimeRepository : IBaseRepository, new()
    {
        protected TypedLocatorBase()
        {

            if (!DesignerProperties.IsInDesignTool)
                Repository = new TRunTimeRepository();
            else
                Repository = new TDesignTimeRepository();
        }
    }
}
