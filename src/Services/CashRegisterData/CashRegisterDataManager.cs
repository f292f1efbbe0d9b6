/*
 * Keeps per-session cash and total income in the plugin database through one context, which this
 * manager owns and Dispose releases. GetState loads the row for a session, or creates and saves
 * one that carries over the cash of the highest-numbered session. Update adds its deltas to that
 * row and saves it.
 */
using System.Data.Entity.Migrations;
using System.Linq;
using Resto.Front.Api.MivoFen.DAL;
using Resto.Front.Api.MivoFen.DAL.Models;

namespace Resto.Front.Api.MivoFen.Services.CashRegisterData
{
    internal class CashRegisterDataManager : ICashRegisterDataManager
    {
        private readonly PluginDbContext _dbContext = new PluginDbContext();

        /// <summary>
        /// When the table is empty this is a new, unsaved state with default values.
        /// </summary>
        public CacheRegisterState LastSession => _dbContext.CacheRegisterStates
            .OrderByDescending(s => s.Session)
            .FirstOrDefault() ?? new CacheRegisterState();


        /// <summary>
        /// Example: session 5 with Cache 100, Update(5, 20, 50) gives Cache 120 and TotalIncome
        /// grown by 50.
        /// </summary>
        public CacheRegisterState Update(int sessionNumber, decimal deltaCash, decimal deltaTotalIncome)
        {
            var state = GetState(sessionNumber);
            state.Cache += deltaCash;
            state.TotalIncome += deltaTotalIncome;
            _dbContext.CacheRegisterStates.AddOrUpdate(state);
            _dbContext.SaveChanges();
            return state;
        }

        public CacheRegisterState GetState(int sessionNumber)
        {
            var state = _dbContext.CacheRegisterStates.FirstOrDefault(s => s.Session == sessionNumber);
            if (state is null)
            {
                // Example: session 5 missing and session 4 holds Cache 1000, so session 5 starts
                // with Cache 1000 and TotalIncome is not carried over.
                var lastSessionState = LastSession;
                state = new CacheRegisterState
                {
                    Session = sessionNumber,
                    Cache = lastSessionState.Cache,
                };
                _dbContext.CacheRegisterStates.Add(state);
                _dbContext.SaveChanges();
            }

            return state;
        }

        public void Dispose()
        {
            _dbContext.Dispose();
        }
    }
}
