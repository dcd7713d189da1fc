/*
 * Pairs a content item with raw icon file bytes; the constructor and SetDefaults both replace
 * Content3 with a new instance.
 */
namespace Obrotro.IMA
{
    public class ImaContentDataObject4 : ImaCustomData
    {
        public ImaContentDataObject4()
        {
            this.Content3 = new ImaContentDataObject3();
        }

        public ImaContentDataObject3 Content3 { get; set; }

        public byte[] IconFile { get; set; }

        public void SetDefaults()
        {
            this.Content3 = new ImaContentDataObject3();
            this.Content3.SetDefaults();
            this.IconFile = new byte[0];
        }

    }
}
