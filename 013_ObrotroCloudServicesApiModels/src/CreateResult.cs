/*
 * Generic holder for a created flag, a payload of type T and a location string.
 */
namespace Obrotro.CloudServices.ApiModels
{
    public class CreateResult<T>
    {
        public bool Created { get; set; }

        public T Payload { get; set; }

        public string Location { get; set; }
    }
}
