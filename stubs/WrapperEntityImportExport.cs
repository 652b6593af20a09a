// Stand-in of the host tool's API (reading a module configuration into a wrapper and writing it
// back): not the host tool itself.
//
// The mapping, the same both ways: a container property P of a wrapper is the module's containers
// owned by the wrapper's container whose DefinitionReference is the wrapper's + "/" + P; a
// parameter Q is a ParameterValue whose DefinitionReference is the container's + "/" + Q; a string
// or IParameters<string> whose name ends in "Reference" is ReferenceValue(s) whose target is the
// container, in any module of the same ECU configuration, with that QualifiedName.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using torneTec.CmnEcuConfigBaseServices;
using torneTec.SystemDesk.Entities.EcuConfigurations;
using torneTec.SystemDesk.Entities.EcuConfigurations.Core;
using torneTec.SystemDesk.Entities.EntityFoundation;

namespace torneTec.SystemDesk.Libraries.EcuConfigurationServices.WrapperEntityImportExport
{
    public enum EnumImportExportResult
    {
        Succeeded,
        Failed
    }

    public static class EntityImport
    {
        /// <summary>
        /// Reads a module configuration into a new wrapper.
        /// </summary>
        public static T Import<T>(ModuleConfiguration moduleConfiguration) where T : IModule
        {
            var wrapper = (WrapperProxy)WrapperProxy.Create(typeof(T), moduleConfiguration.Name, moduleConfiguration.Owner?.QualifiedName);
            Read(wrapper, moduleConfiguration, moduleConfiguration.DefinitionReference, moduleConfiguration);
            return (T)(object)wrapper;
        }

        /// <summary>
        /// The wrapper type of the containers that a property holds, or null for a parameter.
        /// </summary>
        internal static Type ContainerType(Type propertyType)
        {
            if (typeof(IModuleContainer).IsAssignableFrom(propertyType))
            {
                return propertyType;
            }
            return propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(IContainers<>)
                ? propertyType.GetGenericArguments()[0]
                : null;
        }

        private static void Read(WrapperProxy wrapper, ValueElement element, string definition, ModuleConfiguration moduleConfiguration)
        {
            foreach (PropertyInfo property in wrapper.Type.GetProperties())
            {
                string reference = definition + "/" + property.Name;
                Type containerType = ContainerType(property.PropertyType);
                if (containerType != null)
                {
                    foreach (EcuConfigurationContainer container in moduleConfiguration.Container.Where(c => c.Owner == element && c.DefinitionReference == reference))
                    {
                        var child = (WrapperProxy)WrapperProxy.Create(containerType, container.Name, wrapper.QualifiedName);
                        ((IModuleContainer)child).Description = container.Description;
                        if (containerType == property.PropertyType)
                        {
                            wrapper.Values[property.Name] = child;
                        }
                        else
                        {
                            ((IList)property.GetValue(wrapper)).Add(child);
                        }
                        Read(child, container, reference, moduleConfiguration);
                    }
                    continue;
                }
                var parameterContainer = (EcuConfigurationContainer)element;
                if (property.Name.EndsWith("Reference", StringComparison.Ordinal))
                {
                    IEnumerable<string> targets = parameterContainer.ReferenceValues
                        .Where(r => r.DefinitionReference == reference && r.ValueReference?.TargetObject != null)
                        .Select(r => r.ValueReference.TargetObject.QualifiedName);
                    if (property.PropertyType == typeof(string))
                    {
                        wrapper.Values[property.Name] = targets.FirstOrDefault();
                    }
                    else
                    {
                        foreach (string target in targets)
                        {
                            ((IParameters<string>)property.GetValue(wrapper)).Add(target);
                        }
                    }
                    continue;
                }
                ParameterValue parameter = parameterContainer.ParameterValues.FirstOrDefault(p => p.DefinitionReference == reference);
                if (parameter != null)
                {
                    wrapper.Values[property.Name] = property.PropertyType.IsEnum
                        ? Enum.Parse(property.PropertyType, parameter.ValueString)
                        : Convert.ChangeType(parameter.ValueString, property.PropertyType, CultureInfo.InvariantCulture);
                }
            }
        }
    }

    public static class EntityExport
    {
        /// <summary>
        /// Writes a wrapper back into its module configuration.
        /// </summary>
        public static EnumImportExportResult Export(ModuleConfiguration moduleConfiguration, IModule wrapper)
        {
            var proxy = wrapper as WrapperProxy;
            if (proxy == null)
            {
                return EnumImportExportResult.Failed;
            }
            var references = new List<Tuple<EcuConfigurationContainer, string, IEnumerable<string>>>();
            Write(proxy, moduleConfiguration, moduleConfiguration.DefinitionReference, moduleConfiguration, references);

            // References are resolved once every container exists.
            List<EcuConfigurationContainer> targets = ((EcuConfiguration)moduleConfiguration.Owner).Modules.SelectMany(m => m.Container).ToList();
            foreach (var reference in references)
            {
                foreach (string target in reference.Item3)
                {
                    reference.Item1.ReferenceValues.Add(new ReferenceValue
                    {
                        DefinitionReference = reference.Item2,
                        ValueReference = new EntityReference { TargetObject = targets.FirstOrDefault(c => c.QualifiedName == target) }
                    });
                }
            }
            return EnumImportExportResult.Succeeded;
        }

        private static void Write(WrapperProxy wrapper, ValueElement element, string definition, ModuleConfiguration moduleConfiguration,
            List<Tuple<EcuConfigurationContainer, string, IEnumerable<string>>> references)
        {
            foreach (PropertyInfo property in wrapper.Type.GetProperties())
            {
                string reference = definition + "/" + property.Name;
                object value = property.GetValue(wrapper);
                Type containerType = EntityImport.ContainerType(property.PropertyType);
                if (containerType != null)
                {
                    foreach (WrapperProxy child in containerType == property.PropertyType ? new[] { value } : (IEnumerable)value)
                    {
                        // An existing container of that definition and name is kept, so its Id stays.
                        EcuConfigurationContainer container = moduleConfiguration.Container.FirstOrDefault(
                            c => c.Owner == element && c.DefinitionReference == reference && c.Name == child.Name);
                        if (container == null)
                        {
                            container = new EcuConfigurationContainer { Name = child.Name, Owner = element, DefinitionReference = reference };
                            moduleConfiguration.Container.Add(container);
                        }
                        container.Description = ((IModuleContainer)child).Description;
                        Write(child, container, reference, moduleConfiguration, references);
                    }
                    continue;
                }
                var parameterContainer = (EcuConfigurationContainer)element;
                if (property.Name.EndsWith("Reference", StringComparison.Ordinal))
                {
                    parameterContainer.ReferenceValues.RemoveAll(r => r.DefinitionReference == reference);
                    references.Add(Tuple.Create(parameterContainer, reference,
                        value as IEnumerable<string> ?? (value == null ? new string[0] : new[] { (string)value })));
                    continue;
                }
                parameterContainer.ParameterValues.RemoveAll(p => p.DefinitionReference == reference);
                parameterContainer.ParameterValues.Add(new ParameterValue
                {
                    DefinitionReference = reference,
                    ValueString = Convert.ToString(value, CultureInfo.InvariantCulture)
                });
            }
        }
    }
}
