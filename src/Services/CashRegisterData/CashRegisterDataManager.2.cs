/*
 * Keeps a running cash balance and total income per register session in an Entity Framework
 * context that each manager instance owns and releases in Dispose. GetState lazily creates a
 * session row and saves it at once. Update applies deltas on top of that row.
 */
using System;
using System.Data.Entity.Migrations;
using System.Linq;
using Resto.Front.Api.MivoFen.DAL;
using Resto.Front.Api.MivoFen.DAL.Models;

namespace Resto.Front.Api.MivoFen.Services.CashRegisterData
{
    internal class CashRegisterDataManager : ICashRegisterDataManager, IDisposable
    {
        private readonly PluginDbContext _dbContext = new PluginDbContext();

        /// <summary>
        /// "Last" means the highest Session number, not the latest write. An empty table yields an
        /// unsaved default state.
        /// </summary>
        public CacheRegisterState LastSession => _dbContext.CacheRegisterStates.OrderByDescending(s => s.Session)
                                                                               .FirstOrDefault() ?? new CacheRegisterState();

        /// <summary>
        /// Example: a session holding Cache 300, after Update(6, 50, 120), has Cache 350 and
        /// TotalIncome increased by 120.
        /// </summary>
        public CacheRegisterState Update(int sessionNumber, decimal deltaCash, decimal deltaTotalIncome)
        {
            var state = GetState(sessionNumber);
            state.Cache += deltaCash;
            state.TotalIncome += deltaTotalIncome;

            // AddOrUpdate matches on the entity key, so the row GetState may have just inserted is
            // updated rather than duplicated.
            _dbContext.CacheRegisterStates.AddOrUpdate(state);
            _dbContext.SaveChanges();

            return state;
        }

        public CacheRegisterState GetState(int sessionNumber)
        {
            var currentState = _dbContext.CacheRegisterStates.FirstOrDefault(s => s.Session == sessionNumber);

            if (currentState == null)
            {
                var prevState = LastSession;
                // Only Cache carries over from the previous session; TotalIncome keeps the type's
                // default for the new session.
                currentState = new CacheRegisterState
                {
                    Session = sessionNumber,
                    Cache = prevState.Cache,
                };
                _dbContext.CacheRegisterStates.Add(currentState);
                _dbContext.SaveChanges();
            }

            return currentState;
        }

        public void Dispose()
        {
            _dbContext.Dispose();
        }
    }
}
