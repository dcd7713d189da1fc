/*
 * Pairs a question id with the answer given to it.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public sealed class B2QuestionResponse
    {
        public string QuestionId { get; set; }

        public string Answer { get; set; }
    }
}
