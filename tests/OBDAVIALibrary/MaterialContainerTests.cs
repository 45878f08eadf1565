using System;
using System.Linq;
using OBDAVIA.Library;
using OBDAVIA.Library.Data;
using OBDAVIA.Library.Security;
using Xunit;

namespace Tests.OBDAVIALibrary
{
    /// <summary>
    /// Material containers against the database (the SQL Server stand-in), logged in as the
    /// seeded administrator.
    /// </summary>
    [Trait("Needs", "Database")]
    public class MaterialContainerTests : IDisposable
    {
        public MaterialContainerTests()
        {
            Database.UseDB = true;
            Assert.True(OBDAVIAPrincipal.Login("admin", "obdavia-admin"));
        }

        public void Dispose()
        {
            OBDAVIAPrincipal.Logout();
            Database.UseDB = false;
        }

        [Fact]
        public void ANewContainerSavedThroughItsListIsStored()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            MaterialMgr materials = new MaterialMgr();
            MaterialType type = materials.AddMaterialType("ABS " + tag);

            MaterialContainer container = materials.AddMaterialContainer();
            container.SerialNumber = "SN" + tag;
            container.MaterialTypeID = type.MaterialTypeID;
            container.ManufacturedDate = DateTime.Today;
            container.RemainingMaterial = 42.5;
            materials.SaveMaterialContainers();

            MaterialContainer stored = materials.GetMaterialContainers(true).Cast<MaterialContainer>().SingleOrDefault(c => c.SerialNumber == "SN" + tag);
            Assert.NotNull(stored);
            Assert.Equal(42.5, stored.RemainingMaterial);
        }
    }
}
