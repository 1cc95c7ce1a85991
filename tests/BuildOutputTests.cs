namespace DesktopAlert.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection.Metadata;
    using System.Reflection.PortableExecutable;
    using System.Resources;
    using Xunit;

    /// <summary>
    /// Checks that the built DesktopAlert.dll carries the default style that gives the alert its
    /// template and its PART_CloseButton.
    /// </summary>
    public class BuildOutputTests
    {
        [Fact]
        public void DefaultStyleWithCloseButtonIsInTheAssemblysThemeDictionary()
        {
            using var pe = new PEReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "DesktopAlert.dll")));
            MetadataReader md = pe.GetMetadataReader();

            // ThemeInfo(themeDictionaryLocation, genericDictionaryLocation): SourceAssembly is 1.
            CustomAttribute themeInfo = md.GetAssemblyDefinition().GetCustomAttributes()
                .Select(md.GetCustomAttribute)
                .Single(a => md.GetString(md.GetTypeReference((TypeReferenceHandle)md.GetMemberReference((MemberReferenceHandle)a.Constructor).Parent).Name) == "ThemeInfoAttribute");
            BlobReader args = md.GetBlobReader(themeInfo.Value);
            args.ReadUInt16();
            args.ReadInt32();
            Assert.Equal(1, args.ReadInt32());

            ManifestResource g = md.ManifestResources.Select(md.GetManifestResource)
                .Single(r => md.GetString(r.Name) == "DesktopAlert.g.resources");
            BlobReader blob = pe.GetSectionData(pe.PEHeaders.CorHeader.ResourcesDirectory.RelativeVirtualAddress + (int)g.Offset).GetReader();
            using var reader = new ResourceReader(new MemoryStream(blob.ReadBytes(blob.ReadInt32())));
            reader.GetResourceData("themes/generic.baml", out _, out byte[] baml);

            // BAML writes the name with its length in front, so PART_CloseButton2 does not match.
            byte[] name = [16, .. "PART_CloseButton"u8];
            Assert.True(baml.AsSpan().IndexOf(name) >= 0);
        }
    }
}
