/*
 * Describes one user from the service's users list; GetOperator picks the operator whose
 * operatorCode equals the cashier's first name.
 */
using System;

namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.System
{
    internal class Operator
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public string operatorCode { get; set; }
        public string pin { get; set; }
        public bool isAdmin { get; set; }
        public string accessRights { get; set; }
        public DateTime updatedAt { get; set; }
        public int status { get; set; }
    }
}
