/*
 * Contract for per-session cash register state: the last session, a lookup by session number, and
 * an update by cash and income deltas.
 */
using System;
using Resto.Front.Api.MivoFen.DAL.Models;

namespace Resto.Front.Api.MivoFen.Services.CashRegisterData
{
    internal interface ICashRegisterDataManager : IDisposable
    {
        CacheRegisterState LastSession { get; }

        CacheRegisterState GetState(int sessionNumber);
        CacheRegisterState Update(int sessionNumber, decimal deltaCash, decimal deltaTotalIncome);
    }
}
