/*
 * Contract that supplies a cash register data manager.
 */
namespace Resto.Front.Api.MivoFen.Services.CashRegisterData
{
    internal interface ICashRegisterDataManagerFactory
    {
        ICashRegisterDataManager GetDataManager();
    }
}
