/*
 * Four error-handling choices valued 0 to 3, where the first three take localized Display names
 * through LocalizedEnums resource keys.
 */
using System.ComponentModel.DataAnnotations;

namespace VALVINOR.Enums
{
    public enum ExceptionHandlingMode
    {
        [Display(Name = nameof(VALVINOR.Properties.LocalizedEnums.ExceptionHandlingMode_Default), ResourceType = typeof(VALVINOR.Properties.LocalizedEnums))]
        Default,

        [Display(Name = nameof(VALVINOR.Properties.LocalizedEnums.ExceptionHandlingMode_Skip), ResourceType = typeof(VALVINOR.Properties.LocalizedEnums))]
        Skip,

        [Display(Name = nameof(VALVINOR.Properties.LocalizedEnums.ExceptionHandlingMode_Retry), ResourceType = typeof(VALVINOR.Properties.LocalizedEnums))]
        Retry,

        /// <summary>
        /// Gets the value 3 implicitly and has no Display attribute of its own.
        /// </summary>
        RetryOnAllErrors
    }
}
