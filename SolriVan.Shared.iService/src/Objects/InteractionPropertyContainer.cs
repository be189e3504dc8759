/*
 * Describes an object that holds interaction property values for definitions. It gives its own
 * identifier, says whether a definition may be set on it, and reads or saves a whole PropertyValue
 * array per definition. It also exposes the stored procedures used to remove, add and audit-add
 * those properties, so each container kind can supply its own.
 */
using System;

namespace SolriVan.Shared.iService.Objects
    {
    public interface InteractionPropertyContainer
        {
        SolriVan.IntStringID ContainerID();
        bool CanSetProperty(InteractionPropertyDefinition definition);
        Properties.PropertyValue[] GetValueItems(InteractionPropertyDefinition definition);
        void SaveValueArray(Properties.PropertyValue[] values, InteractionPropertyDefinition definition);

        SolriVan.Shared.Database.Procedures.Procedure<SolriVan.IntStringID, SolriVan.IntStringID> PropertiesRemoveProc { get; }
        SolriVan.Shared.Database.Procedures.Procedure<IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, int> PropertiesAddProc { get; }
        SolriVan.Shared.Database.Procedures.Procedure<DateTime, IntStringID, IntStringID, IntStringID, string, DateTime?, DateTime?, int?, decimal?, string, bool, string> PropertiesAuditAddProc { get; }
        }
    }
