namespace SelneTro.Models
{
    /// <summary>
    /// Category names of user media; MaterialModel.Category holds one of them.
    /// </summary>
    public static class MediaType
    {
        public const string Videos = "Videos";
        public const string Pictures = "Pictures";
        public const string Music = "Music";
        public const string My_Album = "My Album";
    }
}
