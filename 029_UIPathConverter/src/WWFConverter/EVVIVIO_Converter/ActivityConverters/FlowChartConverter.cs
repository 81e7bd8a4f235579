/*
 * Converts a UIPath flowchart into the sequential steps of a ScriptBuilder. Decisions and switches
 * become If, ElseDo and ElseIfDo blocks, and a jump back to a node that was already emitted
 * becomes a GoToStep. Convert first calls PrepareFlowChart, which walks the graph from the start
 * node, records visited ids in the static usedId and, through the two CreateSequnces overloads,
 * fills each decision's TrueChildren and FalseChildren and each switch's ChildrenNodes, setting
 * NextStep where branches meet. Convert then walks the main line, and CreateFlowDecision and
 * CreateFlowSwitch emit the branch lists recursively. The static stepId maps flowchart node ids to
 * emitted step ids so later references can become GoToStep targets.
 */
using VALVINOR;
using VALVINOR.BaseActivities;
using VALVINOR.Core.Base;
using VALVINOR.Core.ConditionBuilder;

using UIPathConverter;
using UIPathConverter.UIPathStructure;

using WWFConverter.UIPathStructure;

namespace WWFConverter.EVVIVIO_Converter.ActivityConverters
{
    internal static class FlowChartConverter
    {
        /// <summary>
        /// Ids visited by PrepareFlowChart, also read by the switch overload of CreateSequnces to
        /// stop a variant's walk. Convert declares a local with the same name, so its own visited
        /// list is separate from this one.
        /// </summary>
        public static List<string> usedId;
        /// <summary>
        /// Maps a flowchart node id to the id of the first script step emitted for it. A node whose
        /// id is present is emitted as a GoToStep to that step instead of being converted again.
        /// </summary>
        public static Dictionary<string, string> stepId;

        /// <summary>
        /// Emits the flowchart's main line in order, from the start node through each node's next
        /// id, and delegates decisions and switches to the Create methods, which emit their branch
        /// contents.
        /// </summary>
        internal static void Convert(ScriptBuilder scriptBuilder, UIPathFlowchart uipathFlowchart, ConverterSettings settings)
        {
            // A null DisplayName is logged as "< empty >".
            settings.Logger?.Info(
                "STEP: FlowChart: " + (uipathFlowchart.DisplayName ?? "< empty >"));
            
            // Flowchart variables are converted into the builder before any step; with none, the
            // call is skipped.
            if (uipathFlowchart.Variables.Count > 0)
            {
                EVVIVIOConverter.ConvertVariables(scriptBuilder, uipathFlowchart.Variables, settings);
            }

            // Records nodes emitted on the main line, so a cycle on that line ends the loop
            // instead of repeating forever.
            var usedId = new List<string>();
            string startNodeId = uipathFlowchart.StartNodeId;

            // Without a start node only a Comment step carrying the error text is added and
            // logged, and nothing else is converted.
            if (startNodeId == null)
            {
                string text = Properties.Resources.FlowChartConvertation_Error;
                scriptBuilder.WithStep<Comment>().SetName(text);
                settings.Logger?.Info(text);
                return;
            }
            // Must run before emitting, because CreateFlowDecision and CreateFlowSwitch read the
            // branch lists and NextStep values that it fills in.
            PrepareFlowChart(uipathFlowchart, startNodeId, settings);
            
            // First throws InvalidOperationException if no node carries the start id.
            var currentNode = uipathFlowchart.FlowNodes.First(x => x.Id == startNodeId);
            while (true)
            {
                // A node of a type other than step, decision or switch leaves currentNode
                // unchanged, so on the next pass it is found here and ends the loop.
                if (usedId.Contains(currentNode.Id))
                    break;

                usedId.Add(currentNode.Id);
                
                if (currentNode is UIPathFlowStep flowStep)
                {
                    int currentStepCounter= scriptBuilder.GetCount();
                    EVVIVIOConverter.ConvertStep(scriptBuilder, flowStep.ActivityContainer, settings);
                    // The id is looked up at the count taken before ConvertStep, which is the index
                    // of the first step it added. For example, with 4 steps before the call, the id
                    // of step 5 is recorded.
                    stepId.TryAdd(flowStep.Id, scriptBuilder.GetIdstebByCount(currentStepCounter));
                    


                    // A step with no next id, or one pointing at itself, ends the main line.
                    if (String.IsNullOrWhiteSpace(flowStep.NextStepId)||currentNode.Id==flowStep.NextStepId)
                        break;

                    currentNode = uipathFlowchart.FlowNodes.First(x => x.Id == flowStep.NextStepId);
                    
                    continue;
                }

                // A decision is emitted together with its branches, and the walk resumes at
                // NextStep, which preparation set to the node where the branches meet or to the
                // target that is not a loop back. Without it the main line ends.
                if (currentNode is UIPathFlowDecision flowDecision)
                {

                    CreateFlowDecision(scriptBuilder, flowDecision, uipathFlowchart, settings);

                    if (string.IsNullOrWhiteSpace(flowDecision.NextStep))
                        break;
                    currentNode = uipathFlowchart.FlowNodes.First(x => x.Id == flowDecision.NextStep);
                    continue;
                }

                // Unlike the other cases, a switch's next id that matches no node ends the walk
                // quietly instead of throwing.
                if (currentNode is UIPathFlowSwitch flowSwitch)
                {
                    CreateFlowSwitch(scriptBuilder, flowSwitch, uipathFlowchart, settings);
                    if (String.IsNullOrWhiteSpace(flowSwitch.NextStep))
                        break;
                    currentNode =uipathFlowchart.FlowNodes.FirstOrDefault(x => x.Id == flowSwitch.NextStep);
                    if (currentNode == null)
                        break;
                }
            }
        }

        /// <summary>
        /// Depth-first walk from id that adds every visited node to usedId before recursing, so a
        /// cycle stops at the second visit. Decisions and switches have their branch lists built
        /// before their targets are walked, and branch nodes never reached by the walk are then
        /// removed from FlowNodes. Recursion depth grows with the length of the chain.
        /// </summary>
        private static void PrepareFlowChart(UIPathFlowchart flowchart,string id, ConverterSettings settings)
        {
            var currentNode = flowchart.FlowNodes.First(x => x.Id == id);
            // Added before recursing, so that any path leading back to this node sees it as
            // visited.
            usedId.Add(currentNode.Id);
            if (currentNode is UIPathFlowStep flowStep)
            {

                // Recurses into the next step unless it is empty, the step itself, or already
                // visited.
                if (!String.IsNullOrEmpty(flowStep.NextStepId) && flowStep.NextStepId != flowStep.Id && !usedId.Contains(flowStep.NextStepId))
                {
                    PrepareFlowChart(flowchart, flowStep.NextStepId, settings);
                }


            }

             else
            if(currentNode is UIPathFlowDecision decision)
            {
                // If only one target of the decision was already visited, that target is a loop
                // back. It becomes that branch's only child, so the emitter writes a GoToStep to
                // it, and the decision continues with the other target as NextStep.
                if (!usedId.Contains(decision.TrueNodeId) || !usedId.Contains(decision.FalseNodeId))
                {
                    if (usedId.Contains(decision.TrueNodeId))
                    {
                        var current = flowchart.FlowNodes.First(x => x.Id == decision.TrueNodeId);
                        decision.TrueChildren.Add(current);
                        decision.NextStep = decision.FalseNodeId;
                        return;
                    }

                    if (usedId.Contains(decision.FalseNodeId))
                    {
                        var current = flowchart.FlowNodes.First(x => x.Id == decision.FalseNodeId);
                        decision.FalseChildren.Add(current);
                        decision.NextStep = decision.TrueNodeId;
                        return;
                    }

                   

                    // Reached only when neither target was visited yet. When both were visited,
                    // the decision is left as it is.
                    CreateSequnces(decision, flowchart, new List<string>(), new List<string>(), settings);
                    if (!String.IsNullOrEmpty(decision.TrueNodeId))
                    {
                        PrepareFlowChart(flowchart, decision.TrueNodeId, settings);
                        
                    }

                    if (!String.IsNullOrEmpty(decision.FalseNodeId))
                    {
                        PrepareFlowChart(flowchart, decision.FalseNodeId, settings);
                    }
                    // Child nodes that the recursion never visited are taken out of FlowNodes, so
                    // lookups by id no longer find them. The loop runs over TrueChildren, not
                    // FlowNodes, so removing entries does not disturb it.
                    foreach (var node in decision.TrueChildren)
                    {
                        if (decision.Id != node.Id && !usedId.Any(x=>x==node.Id))
                        {
                            flowchart.FlowNodes.Remove(node);
                        }
                    }
                    foreach (var node in decision.FalseChildren)
                    {
                        if (decision.Id != node.Id && !usedId.Any(x => x == node.Id))
                        {
                            flowchart.FlowNodes.Remove(node);
                        }
                    }
                }
            }

            
            else if (currentNode is UIPathFlowSwitch flowSwitch)
            {
                // Branch lines are built only once, while ChildrenNodes is still empty.
                if (flowSwitch.ChildrenNodes.Count == 0)
                    CreateSequnces(flowSwitch, flowchart, new Dictionary<string, List<string>>(),settings);


                foreach (var item in flowSwitch.Variants.Keys)
                {

                    // Walks every variant target. The target is not checked against usedId first,
                    // so an already visited target is walked again from that node.
                    PrepareFlowChart(flowchart, flowSwitch.Variants[item], settings);

                }
                foreach (var item in flowSwitch.ChildrenNodes.Keys)
                {
                    foreach (var node in flowSwitch.ChildrenNodes[item])
                    {
                        if (flowSwitch.Id != node.Id && !usedId.Any(x => x == node.Id))
                        {
                            flowchart.FlowNodes.Remove(node);
                        }
                    }
                }
            }
            else
            {
                // Any other node type only has its id written to the console, and the walk stops
                // there.
                Console.WriteLine(currentNode.Id);
            }

           
        }
        /// <summary>
        /// Fills TrueChildren and FalseChildren with the nodes of each branch up to the point where
        /// the branches meet or loop back. enclosingFalsePath and enclosingTruePath hold the paths of enclosing branches.
        /// </summary>
        private static void CreateSequnces(UIPathFlowDecision decision,UIPathFlowchart flowchart,List<string> enclosingFalsePath,List<string> enclosingTruePath, ConverterSettings settings)
        {
            // A decision that already has branch lists is left as it is, so a decision reached
            // from several paths is processed only once.
            if (decision.FalseChildren.Count > 0 || decision.TrueChildren.Count > 0)
                return;
            // Hold ids in walking order. Each path may end with the node that closed it, such as a
            // loop target, and the emitter later turns that node into a GoToStep if it was already
            // emitted.
            var falsePath = new List<string>();
            var truePath = new List<string>();

            // The true branch is walked first, so the false walk can detect where it runs into the
            // true path.
            if (!String.IsNullOrWhiteSpace(decision.TrueNodeId))
            {
                var current = flowchart.FlowNodes.First(x => x.Id == decision.TrueNodeId);

                while (true)
                {
                    // A repeated node, a node of an enclosing true path, or the decision itself
                    // ends the branch, and it is still added as the last entry.
                    if (enclosingTruePath.Contains(current.Id) || truePath.Contains(current.Id) || current.Id == decision.Id)
                    {
                        truePath.Add(current.Id);
                        break;
                    }
                    truePath.Add(current.Id);

                    if (current is UIPathFlowStep step)
                    {
                        if (String.IsNullOrEmpty(step.NextStepId))
                            break;
                        current = flowchart.FlowNodes.First(x => x.Id == step.NextStepId);
                        
                    }
                    else if (current is UIPathFlowDecision flowDecision)
                    {
                            // The nested decision receives copies made by Union/ToList. Its
                            // truncations of enclosingTruePath therefore do not change this decision's lists.
                            CreateSequnces(flowDecision, flowchart, enclosingFalsePath.Union(falsePath).ToList(), enclosingTruePath.Union(truePath).ToList(), settings);

                        // After a nested decision is processed, the walk jumps to its NextStep.
                        // Only the nested decision itself appears in this path, because its own
                        // branches live in its children lists.
                        if (String.IsNullOrEmpty(flowDecision.NextStep))
                            break;
                        current = flowchart.FlowNodes.First(x => x.Id == flowDecision.NextStep);
                    }
                    else if (current is UIPathFlowSwitch flowSwitch)
                    {
                        // A nested switch receives an empty dictionary rather than this decision's
                        // paths.
                        CreateSequnces(flowSwitch, flowchart, new Dictionary<string,List<string>>(),settings);
                        if (String.IsNullOrEmpty(flowSwitch.NextStep))
                            break;
                        current = flowchart.FlowNodes.First(x => x.Id == flowSwitch.NextStep);

                    }
                }
            }


            // The false walk also ends where it reaches a node already on a true path, and that
            // node becomes this decision's NextStep.
            if (!String.IsNullOrWhiteSpace(decision.FalseNodeId))
            {
                var current = flowchart.FlowNodes.First(x => x.Id == decision.FalseNodeId);
                while (true)
                {
                    if (enclosingFalsePath.Contains(current.Id) || falsePath.Contains(current.Id) || current.Id == decision.Id)
                    {
                        falsePath.Add(current.Id);
                        break;
                    }
                    falsePath.Add(current.Id);

                    if (current is UIPathFlowStep step)
                    {
                        
                        if (String.IsNullOrEmpty(step.NextStepId))
                            break;
                        // Joining an enclosing true path cuts that list from the joined node
                        // onward and makes the node the NextStep. The list is the copy passed by
                        // the caller, so the cut only affects later checks in this call.
                        if (enclosingTruePath.Contains(step.NextStepId))
                        {
                            var index = enclosingTruePath.IndexOf(step.NextStepId);
                            enclosingTruePath.RemoveRange(index, enclosingTruePath.Count - index);
                            decision.NextStep = step.NextStepId;
                            break;
                        }
                        else if (truePath.Contains(step.NextStepId))
                        {
                            // Joining this decision's own true path trims truePath at the merge
                            // point. For example, with truePath A, B, C and a false step D whose
                            // next is B, truePath becomes A, falsePath stays D, and NextStep
                            // becomes B.
                            var index = truePath.IndexOf(step.NextStepId);
                            truePath.RemoveRange(index, truePath.Count - index);
                            decision.NextStep = step.NextStepId;
                            break;
                        }
                        current = flowchart.FlowNodes.First(x => x.Id == step.NextStepId);
                    }
                    else if (current is UIPathFlowDecision flowDecision)
                    {
                        // For a nested decision the merge check uses its NextStep before that
                        // decision is processed here. A NextStep that is still null matches no
                        // list.
                        if (enclosingTruePath.Contains(flowDecision.NextStep))
                        {
                            var index = enclosingTruePath.IndexOf(flowDecision.NextStep);
                            enclosingTruePath.RemoveRange(index, enclosingTruePath.Count - index);
                            decision.NextStep = flowDecision.NextStep;
                            break;
                        }
                        else if (truePath.Contains(flowDecision.NextStep))
                        {
                            var index = truePath.IndexOf(flowDecision.NextStep);
                            truePath.RemoveRange(index, truePath.Count - index);
                            decision.NextStep = flowDecision.NextStep;
                            break;
                        }
                        // Processed with the union of the enclosing paths and this decision's
                        // paths, so its walks stop where they rejoin any of them.
                        CreateSequnces(flowDecision, flowchart, enclosingFalsePath.Union(falsePath).ToList(), enclosingTruePath.Union(truePath).ToList(), settings);


                        if (String.IsNullOrEmpty(flowDecision.NextStep))
                            break;
                        current = flowchart.FlowNodes.First(x => x.Id == flowDecision.NextStep);
                    }
                    else if (current is UIPathFlowSwitch flowSwitch)
                    {
                        CreateSequnces(flowSwitch, flowchart, new Dictionary<string, List<string>>(), settings);
                        if (String.IsNullOrEmpty(flowSwitch.NextStep))
                            break;
                        current = flowchart.FlowNodes.First(x => x.Id == flowSwitch.NextStep);
                    }

                }
            }

            


            // Ids become node objects. First throws if an id is no longer in FlowNodes.
            foreach (var node in truePath)
            {
                decision.TrueChildren.Add(flowchart.FlowNodes.First(x => x.Id == node));
            }
            foreach (var node in falsePath)
            {
                decision.FalseChildren.Add(flowchart.FlowNodes.First(x => x.Id == node));
            }
        }

        
        /// <summary>
        /// Builds one line of node ids per variant key, finds where all the lines meet, cuts them
        /// there and stores the results in ChildrenNodes, with the meeting node as the switch's
        /// NextStep.
        /// </summary>
        private static void CreateSequnces(UIPathFlowSwitch flowSwitch, UIPathFlowchart flowchart, Dictionary<string, List<string>> lines, ConverterSettings settings)
        {
            // A switch without variants gets no lines and keeps its NextStep.
            if (flowSwitch.Variants.Count == 0)
                return;

            var innerLines = new Dictionary<string, List<string>>();
            

            foreach (var variant in flowSwitch.Variants.Keys)
            {
                var current = flowchart.FlowNodes.First(x => x.Id == flowSwitch.Variants[variant]);
                while (true)
                {
                    // Returning to the switch ends the variant, and the switch is not added to the
                    // line.
                    if (current.Id == flowSwitch.Id)
                    {
                        break;
                    }
                    // A node already on any variant's line, this one included, or already visited
                    // by PrepareFlowChart closes the line and is added as its last entry.
                    if (innerLines.Any(x =>x.Value.Any(z=> z==current.Id)) || usedId.Contains(current.Id))
                    {
                        if (innerLines.ContainsKey(variant))
                        {
                            innerLines[variant].Add(current.Id);
                            break;
                        }
                        innerLines.Add(variant, new List<string> { current.Id });
                        break;
                    }
                    if (innerLines.ContainsKey(variant))
                    {
                        innerLines[variant].Add(current.Id);
                    }
                    else
                    {
                        innerLines.Add(variant, new List<string> { current.Id });
                    }

                    if (current is UIPathFlowStep step)
                    {
                        if (String.IsNullOrEmpty(step.NextStepId))
                            break;
                        current = flowchart.FlowNodes.First(x => x.Id == step.NextStepId);


                    }
                    else if (current is UIPathFlowDecision flowDecision)
                    {
                        // A nested decision gets empty path lists, so its walks do not stop at
                        // nodes on the switch's lines.
                        CreateSequnces(flowDecision, flowchart, new List<string>(), new List<string>(), settings);


                        if (String.IsNullOrEmpty(flowDecision.NextStep))
                            break;
                        current = flowchart.FlowNodes.First(x => x.Id == flowDecision.NextStep);
                    }
                    else if (current is UIPathFlowSwitch innerSwitch)
                    {
                        // An inner switch gets the lines of this switch merged with the lines
                        // passed in from its enclosing switch.
                        CreateSequnces(innerSwitch, flowchart, UnionDict(innerLines, lines), settings);
                        if (String.IsNullOrEmpty(innerSwitch.NextStep))
                            break;
                        current = flowchart.FlowNodes.First(x => x.Id == innerSwitch.NextStep);

                    }
                }

            }
            // Stays empty only when every variant leads straight back to the switch.
            if (innerLines.Count == 0)
                return;
            // Finds the merge point of the switch: the first node of the first variant's line that
            // also appears in every other variant's line. With a single variant, otherLines is empty,
            // the inner loop never runs and mergeStep stays null.
            var keyValue = innerLines.First();
            var repeatStep = keyValue.Value;
            var otherLines = innerLines.Where(x => x.Key != innerLines.First().Key).ToDictionary(x => x.Key, x => x.Value);
            string mergeStep = null;
            foreach (var step in repeatStep)
            {
                
                foreach (var key in otherLines.Keys)
                {
                    if (!innerLines[key].Contains(step))
                    {
                        mergeStep = null;
                        break;
                    }
                    mergeStep = step;
                }
                if (mergeStep != null)
                    break;
            }
            // Every line is cut at the merge step, which becomes NextStep. If the merge step was
            // already visited, the cut starts one entry later so it stays as the line's last
            // entry. For example, line A, M, N with merge step M becomes A, or A, M when M is in
            // usedId.
            if (mergeStep != null)
            {
                foreach (var key in innerLines.Keys)
                {
                    var index = innerLines[key].IndexOf(mergeStep);
                    if (usedId.Contains(mergeStep))
                        index++;
                    innerLines[key].RemoveRange(index, innerLines[key].Count - index);
                    flowSwitch.NextStep = mergeStep;
                }
                
            }

            // Lines are appended to any node lists already stored under the same key.
            foreach (var key in innerLines.Keys)
            {
                foreach (var value in innerLines[key])
                {
                    if (flowSwitch.ChildrenNodes.ContainsKey(key))
                    {
                        flowSwitch.ChildrenNodes[key].Add(flowchart.FlowNodes.First(x => x.Id == value));
                    }
                    else
                    {
                        flowSwitch.ChildrenNodes.Add(key, new List<UIPathFlowNode> { flowchart.FlowNodes.First(x => x.Id == value) });
                    }
                }
                
            }

            

         
        }

        /// <summary>
        /// activityContainer is only handed on to nested decisions and switches.
        /// </summary>
        private static void CreateFlowDecision(ScriptBuilder scriptBuilder, UIPathFlowDecision decision, UIPathActivityContainer activityContainer, ConverterSettings settings)
        {
            string condition;
            
            // A condition that starts with '[' loses its first and last characters, so "[x > 1]"
            // becomes "x > 1". Any other condition is wrapped in double quotes.
            if (decision.Condition.StartsWith('['))
            {
                condition = decision.Condition.Remove(decision.Condition.Length - 1, 1).Remove(0, 1);
            }
            else condition = '"' + decision.Condition + '"';

            // The recorded id is that of the If step added at this count, so a GoToStep aimed at
            // this decision targets the If.
            int currentStepCounter = scriptBuilder.GetCount();
            scriptBuilder.If(condition).SetName(decision.Name);
            stepId.TryAdd(decision.Id, scriptBuilder.GetIdstebByCount(currentStepCounter));


            // Each true child is emitted in its own Do call, in list order. The first child that
            // already has a step id becomes a GoToStep and ends the branch, which is how loop-back
            // targets added during preparation are emitted.
            foreach (var trueNode in decision.TrueChildren)
            {
                if (stepId.ContainsKey(trueNode.Id))
                {
                    scriptBuilder.Do(z => z.WithStep<GoToStep>().WithPropertyValue("GUID", stepId[trueNode.Id]));
                    break;
                }

                scriptBuilder.Do(x =>
                {
                    if (trueNode is UIPathFlowStep trueStep)
                    {
                        int counter = x.GetCount();

                        EVVIVIOConverter.ConvertStep(x, trueStep.ActivityContainer, settings);
                        stepId.TryAdd(trueStep.Id,x.GetIdstebByCount(counter));
                    }
                    else if (trueNode is UIPathFlowDecision trueDecision)
                    {
                        CreateFlowDecision(x, trueDecision, activityContainer, settings);
                    }
                    else if (trueNode is UIPathFlowSwitch trueSwitch)
                    {
                        CreateFlowSwitch(x, trueSwitch, activityContainer, settings);
                    }
                });
            }

            // The false branch follows the same rules through ElseDo.
            foreach (var falseNode in decision.FalseChildren)
            {
                if (stepId.ContainsKey(falseNode.Id))
                {
                    scriptBuilder.ElseDo(z => z.WithStep<GoToStep>().WithPropertyValue("GUID", stepId[falseNode.Id]));
                    break;
                }

                scriptBuilder.ElseDo(x =>
                {
                    if (falseNode is UIPathFlowStep falseStep)
                    {

                        int counter = x.GetCount();
                        EVVIVIOConverter.ConvertStep(x, falseStep.ActivityContainer, settings);
                        stepId.TryAdd(falseStep.Id, x.GetIdstebByCount(counter));
                    }
                    else if (falseNode is UIPathFlowDecision falseDecision)
                    {
                        CreateFlowDecision(x, falseDecision, activityContainer, settings);
                    }
                    else if (falseNode is UIPathFlowSwitch falseSwitch)
                    {
                        CreateFlowSwitch(x, falseSwitch, activityContainer, settings);
                    }
                });
            }
        }

        /// <summary>
        /// Emits a switch as an If on its first non-default variant, an ElseDo for the "default"
        /// variant and one ElseIfDo for each remaining variant. Each block converts its node list
        /// up to the first node that already has a step id, which becomes a GoToStep.
        /// </summary>
        private static void CreateFlowSwitch(ScriptBuilder scriptBuilder, UIPathFlowSwitch flowSwitch, UIPathActivityContainer activityContainer, ConverterSettings settings)
        {
            string expression;
            // Brackets are stripped as for decisions, but an unbracketed expression is used as it
            // is, without quotes.
            if (flowSwitch.Expression.StartsWith('['))
            {
                expression = flowSwitch.Expression.Remove(flowSwitch.Expression.Length - 1, 1).Remove(0, 1);
            }
            else expression = flowSwitch.Expression;
            int currentStepCounter = scriptBuilder.GetCount();

            stepId.TryAdd(flowSwitch.Id, scriptBuilder.GetIdstebByCount(currentStepCounter));

            // Variants are ordered by dictionary enumeration. For example, with variants "1", "2"
            // and "default" on expression x, the calls are If x==1, ElseDo with the default nodes,
            // Do with line "1", and ElseIfDo x==2.
            var children = flowSwitch.ChildrenNodes.Where(x => x.Key != "default").ToDictionary(x=>x.Key,x=>x.Value);
            // With no "default" key, FirstOrDefault returns a pair whose Value is null, and the
            // ElseDo is skipped.
            var defaultNodes = flowSwitch.ChildrenNodes.FirstOrDefault(x => x.Key == "default");
            // With no non-default variant the pair has a null key and value, which gives the
            // condition "expression==null" and no Do block.
            var firstVariant = children.FirstOrDefault();
            children = children.Where(x => x.Key!=firstVariant.Key).ToDictionary(x => x.Key, x => x.Value);
            string first ="";
            if (String.IsNullOrEmpty(firstVariant.Key))
            {
                first = "null";
            }
            else first = firstVariant.Key;

            // Variant keys are put into the condition text unquoted.
            scriptBuilder.If($"{expression}=={first}").SetName(flowSwitch.Name);
            if (defaultNodes.Value!=null)
            {
                scriptBuilder.ElseDo(x =>
                {
                    foreach (var node in defaultNodes.Value)
                    {
                        if (stepId.ContainsKey(node.Id))
                        {
                            x.WithStep<GoToStep>().WithPropertyValue("GUID", stepId[node.Id]);
                            break;
                        }
                        else if (node is UIPathFlowStep flowStep)
                        {
                            int counter = x.GetCount();

                            EVVIVIOConverter.ConvertStep(x, flowStep.ActivityContainer, settings);
                            stepId.TryAdd(flowStep.Id, x.GetIdstebByCount(counter));
                        }
                        else if (node is UIPathFlowDecision flowDecision)
                        {
                            CreateFlowDecision(x, flowDecision, activityContainer, settings);
                        }
                        else if (node is UIPathFlowSwitch subnodeFlowSwitch)
                        {
                            CreateFlowSwitch(x, subnodeFlowSwitch, activityContainer, settings);
                        }
                    }
                });
            }
            
            // Nodes of the first variant are all emitted inside a single Do call.
            if (firstVariant.Value!=null)
            {
                scriptBuilder.Do(x =>
                {
                    foreach (var node in firstVariant.Value)
                    {
                        if (stepId.ContainsKey(node.Id))
                        {
                            x.WithStep<GoToStep>().WithPropertyValue("GUID", stepId[node.Id]);
                            break;
                        }
                        else if (node is UIPathFlowStep flowStep)
                        {
                            int counter = x.GetCount();
                            EVVIVIOConverter.ConvertStep(x, flowStep.ActivityContainer, settings);
                            stepId.TryAdd(flowStep.Id, x.GetIdstebByCount(counter));
                        }
                        else if (node is UIPathFlowDecision flowDecision)
                        {
                            CreateFlowDecision(x, flowDecision, activityContainer, settings);
                        }
                        else if (node is UIPathFlowSwitch subnodeFlowSwitch)
                        {
                            CreateFlowSwitch(x, subnodeFlowSwitch, activityContainer, settings);
                        }
                    }
                });
            }
            

            

            // Each remaining variant becomes an ElseIfDo comparing the expression with its key.
            foreach (var lines in children)
            {
                scriptBuilder.ElseIfDo($"{expression}=={lines.Key}", x =>
                {
                    foreach (var node in lines.Value)
                    {
                        if (stepId.ContainsKey(node.Id))
                        {
                            x.WithStep<GoToStep>().WithPropertyValue("GUID", stepId[node.Id]);
                            break;
                        }
                        else if (node is UIPathFlowStep flowStep)
                        {
                            int counter = x.GetCount();
                            EVVIVIOConverter.ConvertStep(x, flowStep.ActivityContainer, settings);
                            stepId.TryAdd(flowStep.Id, x.GetIdstebByCount(counter));
                        }
                        else if (node is UIPathFlowDecision flowDecision)
                        {
                            CreateFlowDecision(x, flowDecision, activityContainer, settings);
                        }
                        else if (node is UIPathFlowSwitch subnodeFlowSwitch)
                        {
                            CreateFlowSwitch(x, subnodeFlowSwitch, activityContainer, settings);
                        }
                        
                    }
                    
                    
                });
            }
            
        }
        /// <summary>
        /// Merges second into a copy of first. The copy holds the same list objects as first, so
        /// values appended for shared keys also appear in first's lists.
        /// </summary>
        private static Dictionary<string,List<string>> UnionDict(Dictionary<string,List<string>> first,Dictionary<string,List<string>> second)
        {
            // Only the key-to-list mapping is copied, and the lists themselves are shared with
            // first.
            var union = first.ToDictionary(x => x.Key, x => x.Value);
            foreach (var item in second.Keys)
            {
                foreach (var value in second[item])
                {
                    if (union.ContainsKey(item))
                    {
                        // For a key present in both dictionaries, second's values are appended to
                        // the list that first also holds.
                        union[item].Add(value);
                    }
                    else
                    {
                        union.Add(item, new List<string> { value });
                    }
                }
                
            }
            return union;
        }
    }
}
