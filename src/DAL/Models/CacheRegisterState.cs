/*
 * Entity row for one cash register state: a session number with its cash and total income, keyed
 * by Id.
 */
using System.ComponentModel.DataAnnotations;

namespace Resto.Front.Api.MivoFen.DAL.Models
{
    internal class CacheRegisterState
    {
        [Key]
        public int Id { get; set; }
        public int Session { get; set; }
        public decimal Cache { get; set; }
        public decimal TotalIncome { get; set; }
    }
}
