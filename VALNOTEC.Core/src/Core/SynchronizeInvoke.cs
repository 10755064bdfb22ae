using System;
using System.ComponentModel;


namespace VALNOTEC.Core {
    /// <summary>
    /// Предоставляет методы синхронного вызова сторонних объектов.
    /// </summary>
    public static class SynchronizeInvoke {
        /// <summary>
        /// Выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="args">Массив объектов, передаваемых в качестве аргументов данному методу.</param>
        /// <returns>Объект, типизированный в формате object, представляющий возвращаемое указанным делегатом значение.</returns>
        public static object Invoke(this ISynchronizeInvoke target, Delegate method, params object[] args) {
            // Params packing passes args straight through. This resolves to the interface method,
            // not to this extension.
            return target.Invoke(method, args);
        }
        /// <summary>
        /// Асинхронно выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="args">Массив объектов, передаваемых в качестве аргументов данному методу.</param>
        /// <returns>
        /// Интерфейс <see cref="IAsyncResult"/>, который может использоваться для опроса состояния потока или
        /// ожидания его завершения.
        /// </returns>
        public static IAsyncResult BeginInvoke(this ISynchronizeInvoke target, Delegate method, params object[] args) {
            return target.BeginInvoke(method, args);
        }
        /// <summary>
        /// Возвращает значение, возвращенное в результате потокового вызова, выполняемого с помощью метода
        /// <see cref="SynchronizeInvoke.BeginInvoke(ISynchronizeInvoke,Delegate,object[])"/>.
        /// </summary>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="result">
        /// Интерфейс <see cref="IAsyncResult" />, который возвращается методом BeginInvoke с указанием возвращаемого
        /// значения, предназначенного для последующего вызова метода.
        /// </param>
        /// <returns>
        /// Объект, типизированный в формате object, представляющий возвращаемое указанным делегатом значение,
        /// либо null, если метод не возвращает значение.
        /// </returns>
        public static object EndInvoke(this ISynchronizeInvoke target, IAsyncResult result) {
            return target.EndInvoke(result);
        }


        /// <summary>
        /// Выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        public static void Invoke(this ISynchronizeInvoke target, Action method) {
            // An empty argument array matches the parameterless Action.
            target.Invoke(method, new object[0]);
        }
        /// <summary>
        /// Асинхронно выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <returns>
        /// Интерфейс <see cref="IAsyncResult"/>, который может использоваться для опроса состояния потока или
        /// ожидания его завершения.
        /// </returns>
        public static IAsyncResult BeginInvoke(this ISynchronizeInvoke target, Action method) {
            return target.BeginInvoke(method, new object[0]);
        }


        /// <summary>
        /// Выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="T">Тип ссылки.</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg">Значение ссылки типа T.</param>
        public static void Invoke<T>(this ISynchronizeInvoke target, Action<T> method, T arg) {
            // The argument is boxed into the object array that ISynchronizeInvoke expects.
            target.Invoke(method, new object[] { arg });
        }
        /// <summary>
        /// Асинхронно выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg">Значение ссылки типа T.</param>
        /// <returns>
        /// Интерфейс <see cref="IAsyncResult"/>, который может использоваться для опроса состояния потока или
        /// ожидания его завершения.
        /// </returns>
        public static IAsyncResult BeginInvoke<T>(this ISynchronizeInvoke target, Action<T> method, T arg) {
            return target.BeginInvoke(method, new object[] { arg });
        }


        /// <summary>
        /// Выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="T1">Первый тип ссылки.</typeparam>
        /// <typeparam name="T2">Второй тип ссылки</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg1">Значение ссылки типа T1.</param>
        /// <param name="arg2">Значение ссылки типа T2.</param>
        public static void Invoke<T1, T2>(this ISynchronizeInvoke target, Action<T1, T2> method, T1 arg1, T2 arg2) {
            target.Invoke(method, new object[] { arg1, arg2 });
        }
        /// <summary>
        /// Асинхронно выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="T1">Первый тип ссылки.</typeparam>
        /// <typeparam name="T2">Второй тип ссылки</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg1">Значение ссылки типа T1.</param>
        /// <param name="arg2">Значение ссылки типа T2.</param>
        /// <returns>
        /// Интерфейс <see cref="IAsyncResult"/>, который может использоваться для опроса состояния потока или
        /// ожидания его завершения.
        /// </returns>
        public static IAsyncResult BeginInvoke<T1, T2>(this ISynchronizeInvoke target, Action<T1, T2> method, T1 arg1, T2 arg2) {
            return target.BeginInvoke(method, new object[] { arg1, arg2 });
        }


        /// <summary>
        /// Выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="T1">Первый тип ссылки.</typeparam>
        /// <typeparam name="T2">Второй тип ссылки.</typeparam>
        /// <typeparam name="T3">Третий тип ссылки.</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg1">Значение ссылки типа T1.</param>
        /// <param name="arg2">Значение ссылки типа T2.</param>
        /// <param name="arg3">Значение ссылки типа T3.</param>
        public static void Invoke<T1, T2, T3>(this ISynchronizeInvoke target, Action<T1, T2, T3> method, T1 arg1, T2 arg2, T3 arg3) {
            target.Invoke(method, new object[] { arg1, arg2, arg3 });
        }
        /// <summary>
        /// Асинхронно выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="T1">Первый тип ссылки.</typeparam>
        /// <typeparam name="T2">Второй тип ссылки.</typeparam>
        /// <typeparam name="T3">Третий тип ссылки.</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg1">Значение ссылки типа T1.</param>
        /// <param name="arg2">Значение ссылки типа T2.</param>
        /// <param name="arg3">Значение ссылки типа T3.</param>
        /// <returns>
        /// Интерфейс <see cref="IAsyncResult"/>, который может использоваться для опроса состояния потока или
        /// ожидания его завершения.
        /// </returns>
        public static IAsyncResult BeginInvoke<T1, T2, T3>(this ISynchronizeInvoke target, Action<T1, T2, T3> method, T1 arg1, T2 arg2, T3 arg3) {
            return target.BeginInvoke(method, new object[] { arg1, arg2, arg3 });
        }


        /// <summary>
        /// Выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="T1">Первый тип ссылки.</typeparam>
        /// <typeparam name="T2">Второй тип ссылки.</typeparam>
        /// <typeparam name="T3">Третий тип ссылки.</typeparam>
        /// <typeparam name="T4">Четвертый тип ссылки.</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg1">Значение ссылки типа T1.</param>
        /// <param name="arg2">Значение ссылки типа T2.</param>
        /// <param name="arg3">Значение ссылки типа T3.</param>
        /// <param name="arg4">Значение ссылки типа T4.</param>
        public static void Invoke<T1, T2, T3, T4>(this ISynchronizeInvoke target, Action<T1, T2, T3, T4> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4) {
            target.Invoke(method, new object[] { arg1, arg2, arg3, arg4 });
        }
        /// <summary>
        /// Асинхронно выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="T1">Первый тип ссылки.</typeparam>
        /// <typeparam name="T2">Второй тип ссылки.</typeparam>
        /// <typeparam name="T3">Третий тип ссылки.</typeparam>
        /// <typeparam name="T4">Четвертый тип ссылки.</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg1">Значение ссылки типа T1.</param>
        /// <param name="arg2">Значение ссылки типа T2.</param>
        /// <param name="arg3">Значение ссылки типа T3.</param>
        /// <param name="arg4">Значение ссылки типа T4.</param>
        /// <returns>
        /// Интерфейс <see cref="IAsyncResult"/>, который может использоваться для опроса состояния потока или
        /// ожидания его завершения.
        /// </returns>
        public static IAsyncResult BeginInvoke<T1, T2, T3, T4>(this ISynchronizeInvoke target, Action<T1, T2, T3, T4> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4) {
            return target.BeginInvoke(method, new object[] { arg1, arg2, arg3, arg4 });
        }


        /// <summary>
        /// Выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="TResult">Тип результата, возвращаемый делегатом.</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <returns>Значение типа TResult, возвращаемое делегатом.</returns>
        public static TResult InvokeFunc<TResult>(this ISynchronizeInvoke target, Func<TResult> method) {
            // This calls the params Invoke extension with no arguments. A null result cast to a
            // value-type TResult throws.
            return (TResult)target.Invoke(method);
        }


        /// <summary>
        /// Выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="T">Тип первого входного параметра, возвращаемый делегатом.</typeparam>
        /// <typeparam name="TResult">Тип результата, возвращаемый делегатом.</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg">Значение типа первого входного параметра.</param>
        /// <returns>Значение типа TResult, возвращаемое делегатом.</returns>
        public static TResult InvokeFunc<T, TResult>(this ISynchronizeInvoke target, Func<T, TResult> method, T arg) {
            // The argument is packed by the params overload above.
            return (TResult)target.Invoke(method, arg);
        }


        /// <summary>
        /// Выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="T1">Тип первого входного параметра, возвращаемый делегатом.</typeparam>
        /// <typeparam name="T2">Тип второго входного параметра, возвращаемый делегатом.</typeparam>
        /// <typeparam name="TResult">Тип результата, возвращаемый делегатом.</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg1">Значение типа первого входного параметра.</param>
        /// <param name="arg2">Значение типа второго входного параметра.</param>
        /// <returns>Значение типа TResult, возвращаемое делегатом.</returns>
        public static TResult InvokeFunc<T1, T2, TResult>(this ISynchronizeInvoke target, Func<T1, T2, TResult> method, T1 arg1, T2 arg2) {
            return (TResult)target.Invoke(method, arg1, arg2);
        }


        /// <summary>
        /// Выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="T1">Тип первого входного параметра, возвращаемый делегатом.</typeparam>
        /// <typeparam name="T2">Тип второго входного параметра, возвращаемый делегатом.</typeparam>
        /// <typeparam name="T3">Тип третьего входного параметра, возвращаемый делегатом.</typeparam>
        /// <typeparam name="TResult">Тип результата, возвращаемый делегатом.</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg1">Значение типа первого входного параметра.</param>
        /// <param name="arg2">Значение типа второго входного параметра.</param>
        /// <param name="arg3">Значение типа третьего входного параметра.</param>
        /// <returns>Значение типа TResult, возвращаемое делегатом.</returns>
        public static TResult InvokeFunc<T1, T2, T3, TResult>(this ISynchronizeInvoke target, Func<T1, T2, T3, TResult> method, T1 arg1, T2 arg2, T3 arg3) {
            return (TResult)target.Invoke(method, arg1, arg2, arg3);
        }


        /// <summary>
        /// Выполняет делегат с указанным списком аргументов в потоке, в котором расположен базовый дескриптор элемента управления.
        /// </summary>
        /// <typeparam name="T1">Тип первого входного параметра, возвращаемый делегатом.</typeparam>
        /// <typeparam name="T2">Тип второго входного параметра, возвращаемый делегатом.</typeparam>
        /// <typeparam name="T3">Тип третьего входного параметра, возвращаемый делегатом.</typeparam>
        /// <typeparam name="T4">Тип четвертого входного параметра, возвращаемый делегатом.</typeparam>
        /// <typeparam name="TResult">Тип результата, возвращаемый делегатом.</typeparam>
        /// <param name="target">Сторонний объект.</param>
        /// <param name="method">Делегат метода, который следует вызвать.</param>
        /// <param name="arg1">Значение типа первого входного параметра.</param>
        /// <param name="arg2">Значение типа второго входного параметра.</param>
        /// <param name="arg3">Значение типа третьего входного параметра.</param>
        /// <param name="arg4">Значение типа четвертого входного параметра.</param>
        /// <returns>Значение типа TResult, возвращаемое делегатом.</returns>
        public static TResult InvokeFunc<T1, T2, T3, T4, TResult>(this ISynchronizeInvoke target, Func<T1, T2, T3, T4, TResult> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4) {
            // An exception from the delegate surfaces from target.Invoke here.
            return (TResult)target.Invoke(method, arg1, arg2, arg3, arg4);
        }
    }
}
