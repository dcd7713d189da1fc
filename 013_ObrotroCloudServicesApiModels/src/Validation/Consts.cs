/*
 * Shared default limits for strings and collections: string lengths of 256 and 8192, and
 * collection sizes from 0 to 1000. NewValidationMark begins with a space.
 */
namespace Obrotro.CloudServices.ApiModels.Validation
{
    public static class Consts
    {
        public const int DefaultMaxStringLength = 8192;
        public const int DefaultShortStringLength = 256;
        public const int DefaultMinCollectionSize = 0;
        public const int DefaultMaxCollectionSize = 1000;
        public const string Wildcard = "*";
        public const string NewValidationMark = " NewValidationMark"; //not a secret
    }
}
