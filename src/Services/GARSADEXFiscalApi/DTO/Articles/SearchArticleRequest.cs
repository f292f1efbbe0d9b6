/*
 * Body of an article search. It holds a filter with a type string and a set of property, operator
 * and value conditions, an ordering by property and direction, and a limit on how many results
 * come back.
 */
namespace Resto.Front.Api.MivoFen.Services.GARSADEXFiscalApi.DTO.Articles
{
    class SearchArticleRequest
    {
        public Filter filter { get; set; }
        public ArticleSearchOrder[] order { get; set; }
        public int limit { get; set; }
    }

    public class Filter
    {
        public string type { get; set; }
        public Condition[] conditions { get; set; }
    }

    public class Condition
    {
        public string property { get; set; }
        public string op { get; set; }
        public string value { get; set; }
    }

    public class ArticleSearchOrder
    {
        public string property { get; set; }
        public string direction { get; set; }
    }
}
