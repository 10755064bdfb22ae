/*
 * Compiles fast getter and setter delegates for a named instance property of TComponent, public or
 * not, by emitting IL into dynamic methods. The constructor finds the property and then builds
 * each delegate only if the matching accessor exists, so GetValue or SetValue may stay null.
 * Nothing is built when the property is absent.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;


namespace VALNOTEC.Core {
    /// <summary>
    /// Основной класс для считывания/записи свойства компонента класса.
    /// </summary>
    /// <typeparam name="TComponent">Тип компонента.</typeparam>
    /// <typeparam name="TValue">Тип значения.</typeparam>
    [DebuggerDisplay("{ToString(),nq")]
    public sealed class ClassProperty<TComponent, TValue> where TComponent : class {
        /// <summary>
        /// Возвращает делегат для считывания свойства компонента.
        /// </summary>
        public Func<TComponent, TValue> GetValue;
        /// <summary>
        /// Возвращает делегат для записи свойства компонента.
        /// </summary>
        public Action<TComponent, TValue> SetValue;
        /// <summary>
        /// Возвращает строковое представление объекта.
        /// </summary>
        /// <returns> Строка, представляющая текущий объект.</returns>
        public override string ToString() {
            return string.Format("Property [{0}.{1}]", typeof(TComponent).FullName, Name);
        }

        #region Свойства
        /// <summary>
        /// Возвращает имя свойства.
        /// </summary>
        public string Name { get; private set; }
        #endregion

        /// <summary>
        /// Проинициализировать новый экземпляр класса с указанными параметрами.
        /// </summary>
        /// <param name="name">Имя.</param>
        public ClassProperty(string name) {
            // An empty name is rejected with the same exception as a null one.
            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            this.Name = name;
            Type componentType = typeof(TComponent);
            Type valueType = typeof(TValue);
            // The lookup requires the property type TValue and no index parameters, so indexers
            // never match.
            PropertyInfo property = componentType.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, valueType, Type.EmptyTypes, null);
            if (property == null) {
                // When the property is absent there is no exception: both delegate fields stay
                // null while Name is still set, so callers must check them before use.
                return;
            }
            if (!property.PropertyType.IsAssignableFrom(valueType)) {
                throw new InvalidOperationException();
            }
            // Passing true also returns a private or protected accessor; null means the property
            // has no getter and GetValue stays null.
            MethodInfo getMethod = property.GetGetMethod(true);
            if (getMethod != null) {
                // Making componentType the owner with skipVisibility true lets the emitted IL call
                // non-public accessors.
                DynamicMethod method = new DynamicMethod(getMethod.Name, valueType, new Type[] { componentType }, componentType, true);
                ILGenerator generator = method.GetILGenerator();
                generator.Emit(OpCodes.Ldarg_0);
                // Callvirt dispatches to an override and throws NullReferenceException on a null
                // component.
                generator.EmitCall(OpCodes.Callvirt, getMethod, null);
                generator.Emit(OpCodes.Ret);
                GetValue = (Func<TComponent, TValue>)method.CreateDelegate(typeof(Func<TComponent, TValue>));
            }
            MethodInfo setMethod = property.GetSetMethod(true);
            if (setMethod != null) {
                // The setter signature (component, value) matches Action<TComponent, TValue>; a
                // read-only property leaves SetValue null.
                DynamicMethod method = new DynamicMethod(setMethod.Name, null, new Type[] { componentType, valueType }, componentType, true);
                ILGenerator generator = method.GetILGenerator();
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldarg_1);
                generator.EmitCall(OpCodes.Callvirt, setMethod, null);
                generator.Emit(OpCodes.Ret);
                SetValue = (Action<TComponent, TValue>)method.CreateDelegate(typeof(Action<TComponent, TValue>));
            }
        }
    }
}
