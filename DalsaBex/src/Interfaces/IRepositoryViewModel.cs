/*
 * Exposes a view model's typed repository, constrained to IBaseRepository.
 */
namespace DalsaBex.Interfaces
{
    public interface IRepositoryViewModel<TRepository> where TRepository : IBaseRepository
    {
        TRepository Repository { get; }
    }
}
