/*
 * Builds a CoCo80 ODS instance by giving each container a fresh, empty CoCo80 or base object. It
 * then takes the measurement from the initialized environment and sets up the CoCo80 application
 * model.
 */
using System.Collections.Generic;

using Common;
using ASAM.ODS.BaseModel;

namespace ASAM.ODS.CoCo80Model
{
    public class CoCo80ODSInstance : ODSInstance
    {
        protected override void Initialize()
        {
            fileHeader = new ODSFileHeader();
            environment = new CoCo80Environment();
            phyDimensions = new List<AoPhysicalDimension>();
            paramSets = new List<AoParameterSet>();
            unitGroup = new AoUnitGroup();
            quantityGroup = new AoQuantityGroup();
            userGroup = new CoCo80UserGroup();
            odsObjects = new ATFXML.InstanceCollection();
            anySet = new List<AoAny>();

            environment.Initialize();
            // This runs after environment.Initialize so the measurement comes from the initialized
            // environment. The as cast gives null when DefaultMeasurement is not a
            // CoCo80Measurement.
            measurement = environment.DefaultMeasurement as CoCo80Measurement;

            appModel = new CoCo80ApplicationModel();
            appModel.IntializeModel();
        }
    }
}
