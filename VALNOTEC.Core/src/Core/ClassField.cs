using System;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;


namespace VALNOTEC.Core {
    /// <summary>
    /// Основной класс для считывания/записи поля компонента класса.
    /// </summary>
    /// <typeparam name="TComponent">Тип компонента.</typeparam>
    /// <typeparam name="TValue">Тип значения.</typeparam>
    [DebuggerDisplay("{ToString(),nq")]
    public sealed class ClassField<TComponent, TValue> where TComponent : class {
        /// <summary>
        /// Возвращает делегат для считывания поля компонента.
        /// </summary>
        public Func<TComponent, TValue> GetValue;
        /// <summary>
        /// Возвращает делегат для записи поля компонента.
        /// </summary>
        public Action<TComponent, TValue> SetValue;
        /// <summary>
        /// Возвращает строковое представление объекта.
        /// </summary>
        /// <returns> Строка, представляющая текущий объект.</returns>
        public override string ToString() {
            return string.Format("Field [{0}.{1}]", typeof(TComponent).FullName, Name);
        }

        #region Свойства
        /// <summary>
        /// Возвращает имя поля.
        /// </summary>
        public string Name { get; private set; }
        #endregion
        /// <summary>
        /// Проинициализировать новый экземпляр класса с указанными параметрами.
        /// </summary>
        /// <param name="name">Имя.</param>
        public ClassField(string name) {
            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            this.Name = name;
            Type componentType = typeof(TComponent);
            Type valueType = typeof(TValue);
            // Only instance fields of TComponent are searched. Fields of a base class are found
            // only if they are visible to the derived type.
            FieldInfo field = componentType.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (field == null) {
                // An unknown field leaves both delegates null instead of throwing.
                return;
            }
            // This requires that a TValue can be stored into the field.
            if (!field.FieldType.IsAssignableFrom(valueType)) {
                throw new InvalidOperationException();
            }

            // Skipping visibility checks with componentType as the owner allows private fields to
            // be read.
            DynamicMethod getMethod = new DynamicMethod("get_" + name, valueType, new Type[] { componentType }, componentType, true);
            ILGenerator getGenerator = getMethod.GetILGenerator();
            getGenerator.Emit(OpCodes.Ldarg_0);
            getGenerator.Emit(OpCodes.Ldfld, field);
            if (field.FieldType != valueType) {
                if (field.FieldType.IsValueType) {
                    // Only a Nullable<TValue> field gets here; boxed, it is a TValue or null.
                    getGenerator.Emit(OpCodes.Box, field.FieldType);
                }
                getGenerator.Emit(OpCodes.Unbox_Any, valueType);
            }
            getGenerator.Emit(OpCodes.Ret);
            GetValue = (Func<TComponent, TValue>)getMethod.CreateDelegate(typeof(Func<TComponent, TValue>));

            DynamicMethod setMethod = new DynamicMethod("set_" + name, null, new Type[] { componentType, valueType }, componentType, true);
            ILGenerator setGenerator = setMethod.GetILGenerator();
            setGenerator.Emit(OpCodes.Ldarg_0);
            setGenerator.Emit(OpCodes.Ldarg_1);
            if (valueType.IsValueType && field.FieldType != valueType) {
                setGenerator.Emit(OpCodes.Box, valueType);
                if (field.FieldType.IsValueType) {
                    setGenerator.Emit(OpCodes.Unbox_Any, field.FieldType);
                }
            }
            // Stfld does not honour readonly, so even readonly fields are overwritten through this
            // delegate.
            setGenerator.Emit(OpCodes.Stfld, field);
            setGenerator.Emit(OpCodes.Ret);
            SetValue = (Action<TComponent, TValue>)setMethod.CreateDelegate(typeof(Action<TComponent, TValue>));
        }
    }
}
