using System;
using System.IO;
using System.Linq;
using Xunit;
using Zenvavan.Meltaria.Base.Data;
using Zenvavan.Meltaria.Base.Data.Model;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Base.Repository.Context;

namespace Meltaria.Tests
{
    public class CatalogueTests
    {
        [Fact]
        public void ParameterKeepsOnlyValuesItsStorageAccepts()
        {
            var d = new Parameter { StorageType = StorageType.Double };
            d.Set(3);
            d.Set("text");
            d.Set(true);
            Assert.Equal(3.0, d.Get());

            var i = new Parameter { StorageType = StorageType.Integer };
            i.Set(2.5);
            i.Set(true);
            Assert.Equal(1, i.Get());

            var b = new Parameter { StorageType = StorageType.Byte };
            b.Set(7);
            b.Set(new byte[] { 1, 2 });
            Assert.Equal(new byte[] { 1, 2 }, b.Get());

            var none = new Parameter();
            none.Set("x");
            none.Set(1);
            Assert.Null(none.Get());
        }

        [Fact]
        public void RepositoryCreatesTheFileAndKeepsElementsWithTheirParameters()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Library.path = Path.Combine(dir, "db", "db_library.db");

            using (var repo = new EFRepository())
            {
                Assert.True(File.Exists(Library.path));
                var def = new Definition { DefinitionType = DefinitionType.BusbarType };
                var el = new Element { Name = "A", Description = "first" };
                var p = new Parameter { StorageType = StorageType.Integer, HostedElement = el, Definition = def };
                p.Set(101);
                repo.Definitions.Create(def);
                repo.Elements.Create(el);
                repo.Parameters.Create(p);
                repo.SaveChanges();
            }

            using (var repo = new EFRepository())
            {
                var el = repo.Elements.Select(e => e.Name == "A", e => e.HostedParameters).Single();
                Assert.Equal(101, el.HostedParameters.Single().AsInteger);
                Assert.Empty(repo.Elements.Select(e => e.Name == "B"));

                el.Description = "second";
                repo.Elements.Update(el);
                repo.Parameters.Remove(el.HostedParameters.Select(x => x.Id).ToArray());
                repo.Parameters.Remove(999);
                repo.SaveChanges();
            }

            using (var repo = new EFRepository())
            {
                Assert.Equal("second", repo.Elements.Select().Single().Description);
                Assert.Empty(repo.Parameters.Select());
                Assert.Single(repo.Definitions.Select(d => d.DefinitionType == DefinitionType.BusbarType));
            }
        }
    }
}
