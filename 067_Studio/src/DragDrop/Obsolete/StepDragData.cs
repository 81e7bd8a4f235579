using VALVINOR.Logic;
using Studio.ViewModels.ProjectScreen;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Studio.DragDrop.Obsolete
{
    /// <summary>
    /// Информация о перетаскиваемых шагов.
    /// </summary>
    [Obsolete("Использовать StepDragData из проекта UI.Core.")]
    public class StepDragData
    {
        /// <summary>
        /// Создаёт экземпляр типа <see cref="StepDragData"/>.
        /// </summary>
        /// <param name="steps">Перетаскиваемые шаги.</param>
        /// <param name="source">Источник дропа.</param>
        public StepDragData(IEnumerable<AbstractStep> steps, ScriptDocumentViewModel source)
        {
            // Steps must not be null, while source may be null because it is stored unchecked.
            if (steps is null)
            {
                throw new ArgumentNullException(nameof(steps));
            }

            // The steps are materialized into an immutable array, so later changes to the passed
            // sequence do not affect the drag data.
            Steps = steps.ToImmutableArray();
            Source = source;
        }

        /// <summary>
        /// Перетаскиваемые шаги.
        /// </summary>
        public ImmutableArray<AbstractStep> Steps { get; }

        /// <summary>
        /// Источник дропа.
        /// </summary>
        public ScriptDocumentViewModel Source { get; }
    }
}
