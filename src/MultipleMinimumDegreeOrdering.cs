/*
 * Orders the vertices of a sparse symmetric graph by multiple minimum degree elimination on a
 * quotient graph of vertices and elements. ComputeAMinimumDegreeOrdering copies the graph into
 * 1-based xadj/adj arrays and degree lists, numbers the vertices that have no neighbours, and then
 * runs EliminateNodes. EliminateNodes repeatedly removes every vertex of the current minimum
 * degree: UpdateTheElementGraph turns each one into an element, and UpdateTheDegreeOfAffectedNodes
 * recomputes the degrees of the vertices it touched. Two Ordering objects carry all shared state:
 * the result holds the degree lists and elimination numbers, and scratch holds supernode sizes,
 * chain links and visit marks. ComputeTheMinimumDegreeOrdering finally numbers absorbed vertices
 * after their representatives and builds both permutation directions.
 */
using System;
using System.Collections.Generic;

namespace OBBEBEX.Sesam.Sif.Graph
{
    public static class MultipleMinimumDegreeOrdering
    {
        /// <summary>
        /// Serves three roles. It is the mark stored in scratch.Parent for vertices that are
        /// finished or absorbed, so every tag test treats them as already seen. Negated, it is the
        /// flag in Permutation for absorbed or held-back vertices. It is also the ceiling at which
        /// tag is reset.
        /// </summary>
        private static readonly Int32 LargestInteger = Int32.MaxValue;

        /// <summary>
        /// Returns null for a graph with no vertices. Otherwise the result is 1-based:
        /// Permutation[position] is the vertex eliminated at that position, and
        /// InversePermutation[vertex] is its position.
        /// </summary>
        public static Ordering ComputeAMinimumDegreeOrdering(ref AdjacencyStructure aFullGraph)
        {
            if (aFullGraph.NumberOfVertices > 0)
            {
                // During elimination the result's arrays hold the degree lists. Parent[d] heads
                // the list of vertices whose external degree is d - 1. InversePermutation[v] links
                // to the next vertex in v's list, and Permutation[v] links to the previous one, or
                // is -d when v heads list d. A numbered vertex instead keeps its number negated in
                // InversePermutation.
                var aMinimumDegreeOrdering = new Ordering(aFullGraph.NumberOfVertices);
                aMinimumDegreeOrdering.AllocateParent();

                // scratch is working storage only. Permutation[v] is the size of the supernode v
                // represents (0 once absorbed), InversePermutation[v] chains vertices into
                // temporary lists, and Parent[v] is the visit mark compared against tag.
                var scratch = new Ordering(aFullGraph.NumberOfVertices);
                scratch.AllocateParent();

                // Entries 1..NumberOfVertices start each vertex's stretch of adj, and entry
                // NumberOfVertices + 1 closes the last stretch; index 0 is left unused.
                var xadj = new Int32[aFullGraph.NumberOfVertices + 2];
                // Holds indices 1 to NumberOfEntries - NumberOfVertices, which fits every
                // off-diagonal entry when each row also lists its own vertex once; index 0 is
                // unused.
                var adj = new Int32[aFullGraph.NumberOfEntries - aFullGraph.NumberOfVertices + 1];

                MinimumDegreeInitialization(ref aFullGraph, ref xadj, ref adj, ref aMinimumDegreeOrdering, ref scratch);

                // Next elimination number to hand out; numbers start at 1.
                var numberedNodes = 1;

                EliminateIsolatedNodes(ref numberedNodes, ref aMinimumDegreeOrdering, ref scratch);
                // When every vertex was isolated, numberedNodes is already NumberOfVertices + 1
                // and elimination is skipped.
                if (numberedNodes < aFullGraph.NumberOfVertices + 1) EliminateNodes(ref numberedNodes, ref xadj, ref adj, ref aMinimumDegreeOrdering, ref scratch);
                ComputeTheMinimumDegreeOrdering(ref aMinimumDegreeOrdering, ref scratch);
                return aMinimumDegreeOrdering;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Runs elimination stages until every vertex is numbered. Each stage finds the smallest
        /// non-empty degree list and numbers every vertex on it in turn. Each numbered vertex
        /// becomes an element, and these elements are chained through scratch.InversePermutation
        /// from ehead. UpdateTheDegreeOfAffectedNodes then refiles their neighbours before the next
        /// stage starts.
        /// </summary>
        private static void EliminateNodes(ref Int32 numberedNodes, 
                                           ref Int32[] xadj, 
                                           ref Int32[] adj, 
                                           ref Ordering aMinimumDegreeOrdering, 
                                           ref Ordering scratch)
        {
            // tag grows by one for each marking pass, so marks left in scratch.Parent by earlier
            // passes compare as older without clearing the array.
            var tag = 1;
            // delta stays 0 because no method called here changes it. Thus thmdeg equals mdeg, and
            // a stage eliminates only vertices of exactly the current minimum degree.
            var delta = 0;

            // List 1 held the isolated vertices, which EliminateIsolatedNodes has already
            // numbered.
            aMinimumDegreeOrdering.Parent[1] = 0;

            // List indices are degree + 1, so mdeg = 2 means external degree 1.
            var mdeg = 2;
            var allNodesAreEliminated = false;

            while (true)
            {
                // Moves up to the first non-empty list. mdeg only grows here;
                // UpdateTheDegreeOfAffectedNodes lowers it again when it refiles a vertex under a
                // smaller index.
                while (!(aMinimumDegreeOrdering.Parent[mdeg] > 0))
                {
                    mdeg++;
                }

                var thmdeg = mdeg + delta;

                //// eliminate the node
                var ehead = 0;

                while (true)
                {
                    int mdnode;

                    while (true)
                    {
                        // Takes the head of list mdeg. Vertices next to an element made in this
                        // stage were taken off their lists by UpdateTheElementGraph, so every
                        // vertex still found here is not adjacent to those elements. Once the list
                        // is empty, mdeg passes thmdeg and the stage ends.
                        mdnode = aMinimumDegreeOrdering.Parent[mdeg];

                        if (mdnode <= 0)
                        {
                            mdeg++;
                            if (mdeg > thmdeg) break;
                        }
                        else break;
                    }

                    if (mdeg > thmdeg) break;
                    // Unlinks mdnode: its successor becomes the list head and gets the head marker
                    // -mdeg as its back link.
                    var nextMdnode = aMinimumDegreeOrdering.InversePermutation[mdnode];

                    aMinimumDegreeOrdering.Parent[mdeg] = nextMdnode;

                    if (nextMdnode > 0) aMinimumDegreeOrdering.Permutation[nextMdnode] = -mdeg;

                    // The elimination number is stored negated; ComputeTheMinimumDegreeOrdering
                    // turns it into a position.
                    aMinimumDegreeOrdering.InversePermutation[mdnode] = -numberedNodes;
                    // Adds external degree plus supernode size minus one, since mdeg is degree +
                    // 1. For mdeg 4 and a supernode of size 2 this adds 4 + 2 - 2 = 4.
                    aMinimumDegreeOrdering.NumberOfSubscripts += mdeg + scratch.Permutation[mdnode] - 2;

                    // If mdnode's supernode is at least as large as the count of vertices not yet
                    // numbered, it holds all of them. The loop then stops without updating the
                    // graph, and its members are numbered after mdnode later.
                    if (numberedNodes + scratch.Permutation[mdnode] > aMinimumDegreeOrdering.NumberOfVertices)
                    {
                        allNodesAreEliminated = true;
                        break;
                    }

                    //// update the degree of eliminated node
                    tag++;
                    // When tag reaches LargestInteger, the marks are cleared and counting restarts
                    // at 1.
                    if (tag >= LargestInteger) tag = ResetTheMarker(ref scratch);
                    // Turns mdnode into an element; this can absorb other vertices into its
                    // supernode and so raise scratch.Permutation[mdnode].
                    UpdateTheElementGraph(ref mdnode, ref tag, ref xadj, ref adj, ref aMinimumDegreeOrdering, ref scratch);
                    // The whole supernode takes consecutive numbers: mdnode numbered 5 with size 3
                    // reserves 5, 6 and 7, and numberedNodes becomes 8.
                    numberedNodes = numberedNodes + scratch.Permutation[mdnode];
                    // Pushes mdnode onto the chain of elements made in this stage, newest first.
                    scratch.InversePermutation[mdnode] = ehead;
                    ehead = mdnode;
                    // Never taken while delta is 0.
                    if (delta < 0) break;
                }

                //// done with this stage
                if (allNodesAreEliminated) break;
                // All vertices are numbered, so no degree update is needed.
                if (numberedNodes > aMinimumDegreeOrdering.NumberOfVertices) break;
                // Recomputes degrees for the vertices around this stage's elements. mdeg may drop,
                // and the outer loop resumes its scan from there.
                UpdateTheDegreeOfAffectedNodes(ref ehead, ref mdeg, ref tag, ref delta, ref xadj, ref adj, ref aMinimumDegreeOrdering, ref scratch);
            }
        }

        /// <summary>
        /// For each element on the chain starting at ehead, sums the supernode sizes on its
        /// boundary into deg. It then computes the external degree of every boundary vertex whose
        /// Permutation is 0 and files that vertex back on a degree list. Vertices whose own list
        /// kept one entry besides the element (InversePermutation 2) go on a separate list and are
        /// handled first by a shorter walk, which can also merge indistinguishable vertices into
        /// one supernode.
        /// </summary>
        private static void UpdateTheDegreeOfAffectedNodes(ref Int32 ehead, 
                                                           ref Int32 mdeg, 
                                                           ref Int32 tag, 
                                                           ref Int32 delta, 
                                                           ref Int32[] xadj, 
                                                           ref Int32[] adj, 
                                                           ref Ordering aMinimumDegreeOrdering, 
                                                           ref Ordering scratch)
        {
            // Equals mdeg because delta is 0; it sets how far above tag the boundary marks are
            // placed.
            var deg0 = mdeg + delta;

            var elmnt = ehead;

            /////////////////////////////////////////////////////////////////////////////////////////////
            //// for each of the newly formed element, do the following in reverse order
            /////////////////////////////////////////////////////////////////////////////////////////////
            Int32 thismd;

            // Walks the element chain through scratch.InversePermutation. After each element, tag
            // jumps to thismd, so the next element starts above every mark set for this one.
            for (; elmnt > 0; tag = thismd, elmnt = scratch.InversePermutation[elmnt])
            {
                // Boundary vertices are marked with thismd rather than tag. The per-vertex passes
                // below advance tag by one per vertex, so these vertices test as already counted
                // (mark >= tag) and are not added twice; their sizes are already in deg.
                thismd = tag + deg0;

                //// if at the heigh of the tag value, reset the marker values for new tag
                if (thismd >= LargestInteger)
                {
                    // After the reset tag is 1, so thismd is recomputed as 1 + deg0.
                    tag = ResetTheMarker(ref scratch);
                    thismd = tag + deg0;
                }

                //// create two link lists together
                var ilast = 0;
                // ilast collects waiting boundary vertices whose InversePermutation is 2, and
                // nxfirst collects the other waiting vertices; both lists are linked through
                // scratch.InversePermutation.
                var nxfirst = 0;

                //// determine the degree of each nabor of elmnt
                var deg = 0;

                //// the boundary list of elmnt is from wich to wich in xadj and adj
                var uadjNode = elmnt;

                //// list of variable nodes
                //// the next node to walk in the structure
                L1:
                var fromArc = xadj[uadjNode];
                // The element's list occupies adj[xadj[u]] to adj[xadj[u + 1] - 1]. When a
                // negative entry -k is met, reading continues in k's stretch from L1.
                var toArc = xadj[uadjNode + 1] - 1;

                for (var thisArc = fromArc; thisArc <= toArc; thisArc++)
                {
                    // A negative entry is a link to more storage, 0 ends a shortened list early,
                    // and a positive entry is a vertex. Vertices of size 0 were absorbed and are
                    // skipped.
                    var uvadj = adj[thisArc];

                    //// next arc in the list
                    uadjNode = -uvadj;

                    //// if in the element graph, need to traverse the structure, put in the if statement to jump
                    if (uvadj < 0) goto L1;

                    //// if the zero, no more neighbours, gracefully exit the loop
                    if (uvadj == 0) break;

                    //// if nabor of elmnt is in degree count group
                    if (scratch.Permutation[uvadj] != 0)
                    {
                        //// accumulate the number of entries in the vertex
                        deg += scratch.Permutation[uvadj];

                        //// list vertex uvadj this will be the next to be visited
                        scratch.Parent[uvadj] = thismd;
                        // Permutation 0 means the vertex was taken off its degree list and still
                        // needs a new degree. Any other value means it is listed, already refiled
                        // or held back.
                        var listLink = aMinimumDegreeOrdering.Permutation[uvadj];

                        if (listLink == 0)
                        {
                            var thisInversePermutationValue = aMinimumDegreeOrdering.InversePermutation[uvadj];
                            // InversePermutation 2 means UpdateTheElementGraph kept exactly one
                            // entry in the vertex's own list before appending the new element.
                            if (thisInversePermutationValue == 2)
                            {
                                scratch.InversePermutation[uvadj] = ilast;
                                ilast = uvadj;
                            }
                            else
                            {
                                scratch.InversePermutation[uvadj] = nxfirst;
                                nxfirst = uvadj;
                            }
                        }
                    }
                }

                ////////////////////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                ////// Link lists are complete, begin the degree updates here
                ////////////////////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////////////////////

                //// more natural to update the largest nodes first because relatively more nodes in the structure
                //// the last list of node in which the degree has changed quite a bit
                var currentNode = ilast;
                // flag is 1 while walking the ilast list and 0 while walking nxfirst; L17 uses it
                // to return to the matching loop.
                var flag = 1;

                /////////////////////////////////////////////////////////////////////////////////////////////////////
                /////////////////////////////////////////////////////////////////////////////////////////////////////
                //// compute the degree individually... start a lot until this part to understand the degree structure
                /////////////////////////////////////////////////////////////////////////////////////////////////////
                /////////////////////////////////////////////////////////////////////////////////////////////////////

                L5:
                if (currentNode <= 0)
                {
                    // The ilast list is done, so the general list is processed from L9.
                    currentNode = nxfirst;
                    flag = 0;
                    goto L9;
                }

                //// if node is not principal goto node walk else try others
                if (aMinimumDegreeOrdering.Permutation[currentNode] != 0) goto L17;

                // A fresh tag for this vertex makes marks from the previous vertex count as
                // unseen, except the boundary marks at thismd.
                tag = tag + 1;
                var degme = deg;

                //// find the boundary of variable node currentNode in the adjacency list
                fromArc = xadj[currentNode];
                // The vertex's list holds one other entry and the element; whichever of the first
                // two slots is not elmnt is that other entry.
                var uEdge = adj[fromArc];

                //// in case the first node in the list is just the element of origin, skip to the next element
                if (uEdge == elmnt) uEdge = adj[fromArc + 1];

                //// do breadth first search if it is in the element graph, else it itself is an element, take itself
                if (aMinimumDegreeOrdering.InversePermutation[uEdge] >= 0)
                {
                    // The other entry is a single vertex, not an element, so only its size is
                    // added.
                    degme += scratch.Permutation[uEdge];
                    goto L16;
                }

                /////////////////////////////////////////////////////////////////////////////
                /////////////////////////////////////////////////////////////////////////////
                /////////////////////////////////////////////////////////////////////////////
                //// this will walk the element graph
                /////////////////////////////////////////////////////////////////////////////
                /////////////////////////////////////////////////////////////////////////////
                /////////////////////////////////////////////////////////////////////////////
                L6: ;

                //// determine the neighbours of this node for this particular element
                //// get the boundary of the neighbours, this neighbours are in the variable subgraph
                fromArc = xadj[uEdge];
                // Walks the other element's boundary, following negative links; every unseen
                // vertex adds its size to degme.
                toArc = xadj[uEdge + 1] - 1;

                for (var thisArc = fromArc; thisArc <= toArc; thisArc++)
                {
                    //// get the neighbours of the nodes detected in variable subgraph
                    var jAdjNode = adj[thisArc];

                    //// the if checks
                    if (jAdjNode == currentNode) continue;

                    //// go to the node, so in element graph
                    if (jAdjNode < 0)
                    {
                        // Continues in the linked stretch.
                        uEdge = -jAdjNode;
                        goto L6;
                    }

                    // End of the element's list: the degree is complete.
                    if (jAdjNode == 0) goto L16;
                    if (scratch.Permutation[jAdjNode] == 0) continue;

                    //// build list using the parent field, jAdjNode is not visited yet
                    if (scratch.Parent[jAdjNode] < tag)
                    {
                        //// no earlier inclusion of this node
                        scratch.Parent[jAdjNode] = tag;
                        //// append to the degree of current node
                        degme += scratch.Permutation[jAdjNode];
                    }
                    else
                    {
                        //// the node has earlier been included in the adjacency
                        //// jump to the next neighbor
                        var listLink = aMinimumDegreeOrdering.Permutation[jAdjNode];
                        // A seen vertex that is listed already needs nothing more. One still
                        // waiting is either merged below or else flagged -LargestInteger. The
                        // update passes then skip it, and it stays off the degree lists until a
                        // later UpdateTheElementGraph resets it to 0.
                        if (listLink != 0) continue;

                        //// should not have parent value but principal adjacency vertex
                        //// so marked to be updated later, and no point try later if found now
                        if (aMinimumDegreeOrdering.InversePermutation[jAdjNode] == 2)
                        {
                            //// was a nondistinguished node detected here
                            //// indistinguishable nodes jAdjNode is merge into currentNode
                            //// set the tag to -largest integer, so later reset and set this node as dead
                            scratch.Permutation[currentNode] += scratch.Permutation[jAdjNode];
                            // jAdjNode is waiting, kept one entry besides the new element, and was
                            // reached through the same other element, so it has the same
                            // neighbours as currentNode. Its size has moved to currentNode. Size
                            // 0, mark LargestInteger, link -currentNode and flag -LargestInteger
                            // retire it, so later passes skip it and the final numbering places it
                            // after currentNode.
                            scratch.Permutation[jAdjNode] = 0;
                            scratch.Parent[jAdjNode] = LargestInteger;
                            aMinimumDegreeOrdering.InversePermutation[jAdjNode] = -currentNode;
                            aMinimumDegreeOrdering.Permutation[jAdjNode] = -LargestInteger;
                            continue;
                        }

                        //// try to detect the indistinguishable node
                        if (listLink == 0) aMinimumDegreeOrdering.Permutation[jAdjNode] = -LargestInteger;
                    }
                }

                // The other element's stretch ended without a 0, so the degree is final.
                goto L16;

                //// neighbours of non-eliminated variables must be variables themselves
                L9:
                if (currentNode <= 0) goto L18;

                //// if node is not principal goto node walk else try others
                if (aMinimumDegreeOrdering.Permutation[currentNode] != 0) goto L17;
                // General case: the degree is built from deg by walking the vertex's whole list.
                // Each unseen plain vertex is added directly, and each unseen element contributes
                // its unseen boundary vertices.
                tag = tag + 1;
                degme = deg;

                /// collect degree increment entries into node == currentNode
                //// variable ksubgraph_node_ptr points to a structure in which subscript pointers (ia) are stored
                //// adjacency list (ja) are stored adjacent, so to traverse the structure, need to use from/to markers
                fromArc = xadj[currentNode];
                toArc = xadj[currentNode + 1] - 1;

                for (var thisMark = fromArc; thisMark <= toArc; thisMark++)
                {
                    //// go around the node
                    var jAdjNode = adj[thisMark];

                    // 0 ends a list that has shrunk.
                    if (jAdjNode == 0) break;

                    //// build list using parent field
                    //// jAdjNode is not visited yet
                    if (scratch.Parent[jAdjNode] < tag)
                    {
                        //// no earlier inclusion of this node
                        scratch.Parent[jAdjNode] = tag;

                        //// go to the node...
                        uadjNode = jAdjNode;

                        //// if it is in the element graph, need to traverse the structure...
                        if (aMinimumDegreeOrdering.InversePermutation[jAdjNode] < 0) goto L13;


                        //// else it itself is an element
                        degme += scratch.Permutation[jAdjNode];
                        // A plain vertex: only its size counts.
                        goto L14;
                        //// breadth first search
                        //// walk the structure boundary here... this is a very traversal, need to understand this in detail
                        //// there may be a simpler way to see these structures
                        //// for now, just go with what the text books (good references -- Netlib) says
                        ////////////////////////////////////////////////////////////////////////////////////////////
                        ////////////////////////////////////////////////////////////////////////////////////////////
                        ////////////////////////////////////////////////////////////////////////////////////////////
                        L13:

                        //// determine the neighbours of this node walk here
                        //// get the boundary of the neighbours, this neighbours are in the variable subgraph
                        var from = xadj[uadjNode];
                        // Boundary of element uadjNode; negative entries lead to linked storage.
                        var toN = xadj[uadjNode + 1] - 1;

                        for (var k = from; k <= toN; k++)
                        {
                            //// get the neighbours of the nodes detected in variable subgraph
                            var jNextNode = adj[k];

                            //// go to the node, so in element graph
                            if (jNextNode < 0)
                            {
                                uadjNode = -jNextNode;
                                goto L13;
                            }

                            if (jNextNode == 0) break;
                            // Already counted for this vertex, or on the new element's boundary.
                            if (scratch.Parent[jNextNode] >= tag) continue;

                            //// jNextNode is not numbered
                            //// mark jNextNode was visited
                            scratch.Parent[jNextNode] = tag;
                            degme += scratch.Permutation[jNextNode];
                        }
                    }

                    L14: ;
                }

                ////////////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////////////
                L16: ;

                // Turns the sum into a list index by subtracting the vertex's own supernode size
                // and adding 1. For example, deg 6 includes the vertex's size 2; adding 3 unseen
                // from the other element gives degme 9. The list index is then 9 - 2 + 1 = 8,
                // which means external degree 7.
                degme = degme - scratch.Permutation[currentNode] + 1;
                // Pushes the vertex at the head of list degme. Its forward link is the old head,
                // its back link -degme marks it as head, and the old head's back link now points
                // to it. The nonzero Permutation also tells later passes in this stage that it is
                // done.
                var nextNode = aMinimumDegreeOrdering.Parent[degme];
                aMinimumDegreeOrdering.InversePermutation[currentNode] = nextNode;
                aMinimumDegreeOrdering.Permutation[currentNode] = -degme;

                if (nextNode > 0) aMinimumDegreeOrdering.Permutation[nextNode] = currentNode;

                aMinimumDegreeOrdering.Parent[degme] = currentNode;
                // A smaller degree moves the next stage's scan start down.
                if (degme < mdeg) mdeg = degme;

                //// done with this node whose degree.
                L17:
                currentNode = scratch.InversePermutation[currentNode];
                // Returns to the list currently being walked; L9 sends control to L18 when the
                // general list ends.
                if (flag == 1) goto L5;
                goto L9;

                L18: ;

                ////////////////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////////////////
                //// done with the second pass of the separate list links
                ////////////////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////////////////
            }
        }

        /// <summary>
        /// Makes mdnode an element. Its own list is first compacted to unseen, uneliminated
        /// vertices, while eliminated neighbours (old elements) are chained in vertexToList. Their
        /// boundary vertices are then copied in, spilling into the old elements' storage through
        /// negative links when the stretch fills. Finally each boundary vertex leaves its degree
        /// list and has entries reachable through mdnode stripped from its own list. It is absorbed
        /// into mdnode if nothing remains; otherwise it is marked for a degree update with mdnode
        /// appended.
        /// </summary>
        private static void UpdateTheElementGraph(ref Int32 mdnode,
                                                  ref Int32 tag,
                                                  ref Int32[] xadj,
                                                  ref Int32[] adj,
                                                  ref Ordering aMinimumDegreeOrdering,
                                                  ref Ordering scratch)
        {
            //// for the element mdnode just merged in, tag it and related nodes as such
            //// put nodes that are variables of element mdnode and element mdnode adjacency
            //// and old elements directly connected to mdnode are next to new eleement mdnode
            scratch.Parent[mdnode] = tag;

            // newXadjMDNode is the write cursor and lastArc is the last slot of the stretch being
            // written; in the first pass the cursor never passes the read position because only
            // surviving entries are kept.
            var firstArcOfMdnode = xadj[mdnode];
            var lastArcOfMdnode = xadj[mdnode + 1] - 1;
            var vertexToList = 0;
            var newXadjMDNode = firstArcOfMdnode;
            var lastArc = lastArcOfMdnode;

            //// from arc to last arc loop of the traversal of the node matrix
            for (var thisArc = firstArcOfMdnode; thisArc <= lastArcOfMdnode; thisArc++)
            {
                // The marks set here with tag cover mdnode, its neighbours and later the merged
                // boundary; the final loop uses them to strip these entries from each neighbour's
                // list.
                var uadjMind = adj[thisArc];

                //// zero is the end of the list, so this is the time to call it quits
                if (uadjMind == 0) break;

                //// if the node in adjacency list is not flagged with the current tag, skip to next
                if (scratch.Parent[uadjMind] >= tag) continue;

                //// go through a few commands and tag it mark for later appropriate update
                scratch.Parent[uadjMind] = tag;

                //// the node is in the element graph, don't need to compute then
                if (aMinimumDegreeOrdering.InversePermutation[uadjMind] < 0)
                {
                    //// now have to wind through element by jumping...
                    //// list uadjMind in new element mdnode traverse the structure :(
                    scratch.InversePermutation[uadjMind] = vertexToList;
                    // Negative InversePermutation means an eliminated vertex, so uadjMind is an
                    // old element whose boundary must be merged.
                    vertexToList = uadjMind;
                }
                else
                {
                    //// the node is not in the element graph, enough to list
                    //// node uadjMind just another adjacency
                    adj[newXadjMDNode++] = uadjMind;
                }
            }

            //// merge structure from old elements directly connected to element mdnode
            //// traverse the structure in the element for each node in the elmnt list
            var structureNode = 0;

            // The last slot of the current stretch becomes the link -vertexToList. Readers and the
            // overflow step at the write cursor both continue in that old element's storage.
            while (vertexToList > 0)
            {
                //// somehow mark to a different node and reset the bounds
                adj[lastArc] = -vertexToList;

                //// set the structure node to this node to see if it is in the element graph
                structureNode = vertexToList;

                //// if the node is in the element graph, need to traverse the structure :(
                L4:

                //// winding through the element now
                //// get the boundary of the neighbours in the structure pointed by adjacency node
                var fromArc = xadj[structureNode];
                // Boundary of the old element, following negative links into linked stretches.
                var toArc = xadj[structureNode + 1] - 1;

                for (var thisArc = fromArc; thisArc <= toArc; thisArc++)
                {
                    var uAdjMindAdjNode = adj[thisArc];

                    //// if it is an end of the list, bail
                    if (uAdjMindAdjNode == 0) break;

                    //// if it is in the element graph, just grab it, else need to jump again
                    structureNode = -uAdjMindAdjNode;

                    if (uAdjMindAdjNode < 0) goto L4;

                    //// node is already flagged, skip it
                    if (scratch.Parent[uAdjMindAdjNode] >= tag) continue;

                    //// node is eliminated already, skip it too
                    if (aMinimumDegreeOrdering.InversePermutation[uAdjMindAdjNode] < 0) continue;

                    //// tag node and list in mdnode, so count if it is not numbered
                    scratch.Parent[uAdjMindAdjNode] = tag;

                    //// put it in the hole in adjacency xadj pointed by new element to list
                    while (true)
                    {
                        // The write cursor has reached the link slot, so it follows the link
                        // -adj[lastArc] and continues writing at the start of that old element's
                        // stretch.
                        if (newXadjMDNode >= lastArc)
                        {
                            //// xadj overflow, use old one, beware tightened
                            var linkedElement = -adj[lastArc];
                            structureNode = linkedElement;
                            newXadjMDNode = xadj[linkedElement];
                            lastArc = xadj[linkedElement + 1] - 1;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Each boundary vertex is copied once, guarded by its tag mark.
                    adj[newXadjMDNode++] = uAdjMindAdjNode;
                }

                // Next old element in the chain.
                vertexToList = scratch.InversePermutation[vertexToList];
            }

            // Ends the list with 0 when it does not fill its stretch exactly.
            if (newXadjMDNode <= lastArc) adj[newXadjMDNode] = 0;

            //// merge old elementdirectly connected to mdnode, all of which are adjacent to "new" mdnode
            //// mdnode is the eliminated node, we will just add the old element adjacency node to it
            //// combine the adjacency lists. makes a better structure that way, at least to me
            //// go through the adjacency list again and mark stuff
            structureNode = mdnode;

            // Walks the new element's completed list, following negative links.
            L12:
            //// go into the last arc and get the to point
            var xadjStructurePointer = xadj[structureNode];
            var toArcStructure = xadj[structureNode + 1] - 1;

            //// traverse into the arc process for new element mdnode
            for (var thisArc = xadjStructurePointer; thisArc <= toArcStructure; thisArc++)
            {
                //// set the jAdjNode index to the value pointed by xadj and setup the loop constraints
                var jAdjNode = adj[thisArc];
                structureNode = -jAdjNode;

                //// if it is negative, need to go deeper to get the structure
                if (jAdjNode < 0) goto L12;
                // 0 ends the list; all boundary vertices are handled.
                if (jAdjNode == 0)
                {
                    //// no more neighbours to collect bail the function
                    return;
                }

                // Permutation of a boundary vertex: 0 means it is already off its list, and
                // -LargestInteger means held back or absorbed. Any other value is a list link,
                // undone below.
                var predecessor = aMinimumDegreeOrdering.Permutation[jAdjNode];

                //// adjacent structure jAdjNode is tagged dead, confused about which to walk
                //// jump ahead but this logic is breaking my brain...
                //// hope no node is left behind
                //// should we only want two adjacent nodes in the structure?
                //// so it looks like the structure is complete...
                //// if we complete the struture, then there is unfinished node
                if (!(predecessor == 0 || predecessor == -LargestInteger))
                {
                    //// after all that, need to jump
                    //// about to remove variable node, detect it if it is in list of elements
                    //// by removing inverse pointer to parent
                    var successor = aMinimumDegreeOrdering.InversePermutation[jAdjNode];
                    // Unlinks the vertex from its doubly linked degree list. The successor's back
                    // link takes the predecessor, and the predecessor's forward link takes the
                    // successor. When the vertex was the head (Permutation -d), list d now starts
                    // at its successor.
                    if (successor > 0) aMinimumDegreeOrdering.Permutation[successor] = predecessor;

                    //// update this nodes inverse permutation to include the parent of the node
                    if (predecessor > 0) aMinimumDegreeOrdering.InversePermutation[predecessor] = successor;

                    //// parent is a very insightful component that can help with sparse matrices...
                    //// thats so cool!
                    if (predecessor < 0) aMinimumDegreeOrdering.Parent[-predecessor] = successor;
                }

                //// traverse an element of the second boundary
                //// already a marked node, walk it now...
                var fromArcA = xadj[jAdjNode];
                // Rebuilds the vertex's own list in place, keeping only entries without the
                // current mark, so mdnode, its boundary and the old elements it absorbed drop out.
                var toArcA = xadj[jAdjNode + 1] - 1;

                //// build new list by discarding nodes that are no longer adjacent
                var newXadjA = fromArcA;

                //// the marked node are not adjacent to mdnode anymore,
                //// going trought the previous merge may have detected some overlooked neighbours
                for (var thisArcA = fromArcA; thisArcA <= toArcA; thisArcA++)
                {
                    var uAdjNode = adj[thisArcA];

                    //// check for end of list
                    if (uAdjNode == 0) break;

                    //// it's appended to the list, keep the node in list, and its element graph
                    if (scratch.Parent[uAdjNode] >= tag) continue;

                    adj[newXadjA++] = uAdjNode;
                }

                //// just to make sure the search has covered the whole list, test this
                var numberOfCommonNeighbours = newXadjA - fromArcA;

                //// in old element and no outside nodes
                if (numberOfCommonNeighbours <= 0)
                {
                    //// absorb this elment into new element
                    scratch.Permutation[mdnode] += scratch.Permutation[jAdjNode];
                    // Nothing outside mdnode remains, so the vertex's neighbourhood is mdnode's.
                    // It joins mdnode's supernode and is retired with size 0, mark LargestInteger,
                    // link -mdnode and flag -LargestInteger.
                    scratch.Permutation[jAdjNode] = 0;
                    scratch.Parent[jAdjNode] = LargestInteger;
                    aMinimumDegreeOrdering.InversePermutation[jAdjNode] = -mdnode;
                    aMinimumDegreeOrdering.Permutation[jAdjNode] = -LargestInteger;
                }
                //// element has an item outside mdnode and mark it with the marker and wait until we cleanup things
                else
                {
                    //// element remains outside new element
                    //// the element is no longer adjacent to ANY variable and is connected to OTHER elements
                    //// jAdjNode can be eliminated, this step just mark this (case of eliminating node
                    //// with degree 0)
                    aMinimumDegreeOrdering.InversePermutation[jAdjNode] = numberOfCommonNeighbours + 1;
                    // Records kept count + 1 in InversePermutation (2 means one kept entry) and
                    // sets Permutation 0 as waiting for an update, then appends mdnode to the
                    // list.
                    aMinimumDegreeOrdering.Permutation[jAdjNode] = 0;
                    adj[newXadjA++] = mdnode;

                    // A 0 ends the list when slots remain in its stretch.
                    if (newXadjA <= toArcA) adj[newXadjA] = 0;
                }
            }
        }

        /// <summary>
        /// Clears every mark below LargestInteger, keeping finished and absorbed vertices marked,
        /// and returns 1 as the new tag.
        /// </summary>
        private static Int32 ResetTheMarker(ref Ordering scratch)
        {
            for (var i = 1; i <= scratch.NumberOfVertices; i++)
            {
                if (scratch.Parent[i] < LargestInteger) scratch.Parent[i] = 0;
            }

            return 1;
        }

        /// <summary>
        /// First, principal vertices get their elimination number in Permutation, and absorbed ones
        /// (size 0) get -representative. Each absorbed vertex then follows the chain to its
        /// principal root and takes the next number after the root's current count; the chain is
        /// pointed straight at the root. Finally the numbers become InversePermutation[vertex], and
        /// Permutation[number] = vertex. Example: principal 5 numbered 3 with 8 absorbed gives 8
        /// the number 4, so Permutation[3] = 5 and Permutation[4] = 8.
        /// </summary>
        private static void ComputeTheMinimumDegreeOrdering(ref Ordering aMinimumDegreeOrdering, ref Ordering scratch)
        {
            for (var thisVertex = 1; thisVertex < aMinimumDegreeOrdering.NumberOfVertices + 1; thisVertex++)
            {
                // InversePermutation holds -number for principal vertices and -representative for
                // absorbed ones. Negating it for principal vertices gives positive numbers and
                // leaves absorbed ones negative.
                aMinimumDegreeOrdering.Permutation[thisVertex] = scratch.Permutation[thisVertex] < 1 ? aMinimumDegreeOrdering.InversePermutation[thisVertex] : -aMinimumDegreeOrdering.InversePermutation[thisVertex];
            }

            for (var thisVertex = 1; thisVertex < aMinimumDegreeOrdering.NumberOfVertices + 1; thisVertex++)
            {
                if (aMinimumDegreeOrdering.Permutation[thisVertex] >= 1) continue;
                var chainVertex = thisVertex;

                // Follows representative links until a positive value, which is the principal
                // root.
                while (aMinimumDegreeOrdering.Permutation[chainVertex] < 1)
                {
                    chainVertex = -aMinimumDegreeOrdering.Permutation[chainVertex];
                }

                var root = chainVertex;
                // The root's entry counts the numbers used so far in its supernode; the vertex
                // takes the next one and stores it negated like the others.
                var number = aMinimumDegreeOrdering.Permutation[root] + 1;

                aMinimumDegreeOrdering.InversePermutation[thisVertex] = -number;
                aMinimumDegreeOrdering.Permutation[root] = number;

                chainVertex = thisVertex;

                while (true)
                {
                    var nextNode = -aMinimumDegreeOrdering.Permutation[chainVertex];

                    if (nextNode <= 0)
                    {
                        break;
                    }

                    // Path compression: every vertex on the chain now points straight at the root.
                    aMinimumDegreeOrdering.Permutation[chainVertex] = -root;
                    chainVertex = nextNode;
                }
            }

            // Every InversePermutation entry is -number here; flipping them also fills Permutation
            // as the inverse.
            for (var thisVertex = 1; thisVertex < aMinimumDegreeOrdering.NumberOfVertices + 1; thisVertex++)
            {
                var position = -aMinimumDegreeOrdering.InversePermutation[thisVertex];
                aMinimumDegreeOrdering.InversePermutation[thisVertex] = position;
                aMinimumDegreeOrdering.Permutation[position] = thisVertex;
            }
        }

        /// <summary>
        /// Numbers every vertex on degree list 1 in list order and marks it finished; these are the
        /// rows with no neighbour other than themselves. Rows pushed later come first: if rows 4
        /// and 7 are isolated, 7 gets 1 and 4 gets 2, and numberedNodes ends at 3.
        /// </summary>
        private static void EliminateIsolatedNodes(ref Int32 numberedNodes, 
                                                   ref Ordering aMinimumDegreeOrdering, 
                                                   ref Ordering scratch)
        {
            //// eliminate all isolated nodes
            var isolatedNode = aMinimumDegreeOrdering.Parent[1]; //// pointer to first isolated node, next pointer via adjacency

            while (isolatedNode > 0)
            {
                var node = isolatedNode;
                isolatedNode = aMinimumDegreeOrdering.InversePermutation[node];
                // LargestInteger marks the vertex finished for every later tag test.
                scratch.Parent[node] = LargestInteger;

                //// make a negative degree for value for isolated nodes
                aMinimumDegreeOrdering.InversePermutation[node] = -numberedNodes;
                numberedNodes++;
            }

            // Both counts start at the number of isolated vertices; EliminateNodes adds to
            // NumberOfSubscripts.
            aMinimumDegreeOrdering.NumberOfSubscripts = numberedNodes - 1;
            aMinimumDegreeOrdering.NumberOfEntriesInFactor = numberedNodes - 1;
        }

        /// <summary>
        /// Copies each row's neighbours, without the vertex itself, into consecutive stretches of
        /// adj and records each stretch start in xadj. Every vertex gets supernode size 1 and is
        /// pushed onto the degree list for its neighbour count + 1. Rows are numbered 1, 2, 3 in
        /// enumeration order, and neighbour values are used as those row numbers.
        /// </summary>
        private static void MinimumDegreeInitialization(ref AdjacencyStructure aFullGraph,
                                                        ref Int32[] xadj,
                                                        ref Int32[] adj,
                                                        ref Ordering aMinimumDegreeOrdering,
                                                        ref Ordering scratch)
        {
            //// zeroth character is null. the matrix market place starts with 1
            var rowIndex = 0;

            //// lenadj keeps track of the entries in the adjacency structure. format is similar to lower triangular matrix
            //// but with main diagonal included first element starts at 1 instead of zero because it references the lenadj
            var lenadj = 1;

            // Each enumerated row is one vertex.
            foreach (KeyValuePair<int, List<int>> nneigh in aFullGraph)
            {
                //// get the node index and figure out how to index the adjacency structure
                rowIndex++;

                //// j acts as a row index counter
                var jLenadj = 0;

                //// xadj keeps track of the adjacency structure ot each node. each node number references a xadj
                //// pointer. kxsuper is a counter part of that at boundary just like lenadj
                xadj[rowIndex] = lenadj;

                //// loop over the entries of one line of the lower triangle of the matrix (nneigh)
                foreach (var neighbourThis in nneigh.Value)
                {
                    //// don't include diagonal terms
                    if (neighbourThis == rowIndex) continue;

                    jLenadj++;

                    //// move from element to the next in the row. first element of a row is diagonal value (rowIndex)
                    adj[lenadj] = neighbourThis;
                    lenadj++;
                }

                // The list index is neighbour count + 1. A row 3 listing 1, 3 and 7 keeps 1 and 7,
                // so jdegree is 3. A row with no other neighbour goes to list 1 for
                // EliminateIsolatedNodes.
                var jdegree = jLenadj + 1;

                ////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////
                //// this part of the code deals with degree sorting stuff
                //// the algorithm reorganizes the entries based on the focal node
                ////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////
                ////////////////////////////////////////////////////////////////////////////////////
                
                //// update invperm entries
                var smallDegreeNode = aMinimumDegreeOrdering.Parent[jdegree]; //// stack of nodes with degree (for this pass)

                //// rowIndex with same degree (in linked list). append current node to front of list.
                aMinimumDegreeOrdering.InversePermutation[rowIndex] = smallDegreeNode;
                // Push at the front: the new vertex links forward to the old head, the old head
                // links back to it, and its own back link -jdegree marks it as head.
                aMinimumDegreeOrdering.Parent[jdegree] = rowIndex;

                if (smallDegreeNode > 0) aMinimumDegreeOrdering.Permutation[smallDegreeNode] = rowIndex;

                aMinimumDegreeOrdering.Permutation[rowIndex] = -jdegree;
                // Every vertex starts as a supernode of one.
                scratch.Permutation[rowIndex] = 1;
            }

            // Closes the last stretch, so xadj[v + 1] - 1 bounds every vertex including the last.
            xadj[aFullGraph.NumberOfVertices + 1] = lenadj;
        }
    }
}
