using System;
using System.Collections.Generic;


namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Used to iterate through multiple chunks of time by specifing the total time to iterate through and 
    /// the interval to chunk it by
    /// </summary>
    public class TimeChunkIterator
    {
        private DateTime m_endIterationTime;
        private DateTime m_startIterationTime;
        private TimeSpan m_iterationInterval;
        private int m_currentIteration;
        private DateTime m_currentIterationTime;
        private int m_maxIterations = int.MaxValue;

        #region Public Interface
        /// <summary>
        /// Used to create multiple concurrent iteration instances that iterate over end times that are relative to an
        /// instance start/end times and an iteration TimeSpan value provided.
        /// Example Inputs:
        /// Int_Start  = "10/10/2007" , Int_End = "10/25/2007", IterationInterval = 1 unit in days, MaxIterations = 4;
        /// will yield ranges [10/25/2007, 10/24/2007][10/24/2007 - 10/23/2007][10/23/2007 - 10/22/2007][10/22/2007 - 10/21/2007]
        /// the iterator will end even if the time has not gone past the original range (10/25/2007, 10/10/2007)
        /// </summary>
        /// <param name="startTimeUtc">The original start iteration times UTC</param>
        /// <param name="endTimeUtc">The original time to iterate up to in UTC</param>
        /// <param name="iterationInterval">The time span to chunk our times by</param>
        /// <param name="maxIterations">Maximum number of iterations ( iterations aside from the original time)</param>
        public TimeChunkIterator(DateTime startTimeUtc,
                                 DateTime endTimeUtc,
                                 TimeSpan iterationInterval,
                                 int maxIterations)
        {
            m_iterationInterval = iterationInterval;
            m_maxIterations = maxIterations;

            //set our end point
            m_endIterationTime = endTimeUtc;
            m_startIterationTime = startTimeUtc;
            
        }

        /// <summary>
        /// Starts an iteration process
        /// </summary>
        public IEnumerable<Range<DateTime>> Start()
        {
            return Start(DateTime.MinValue);
        }

        /// <summary>
        /// Starts an iteration process - start the iteration from a specific time
        /// instead of the start time of the iterator.
        /// </summary>
        public IEnumerable<Range<DateTime>> Start(DateTime restartTime)
        {
            //do our first iteration setting
            if (restartTime > DateTime.MinValue)
            {
                m_currentIterationTime = restartTime;

                //it is safe to assume that we may start at any given spot so calculate out the iteration time by our required chunk time
                m_currentIteration = (int)((m_startIterationTime - m_currentIterationTime).TotalSeconds / m_iterationInterval.TotalSeconds) + 1;
            }
            else
            {
                //by default we want to start at the originally provided time
                m_currentIterationTime = m_startIterationTime;
                // Iteration counts start at 1.
                m_currentIteration = 1;
            }       

            //the enumerator that gets returned to the user
            while (m_endIterationTime < m_currentIterationTime)
            {   
                DateTime iterationEndTime;
                // When the count reaches maxIterations, the last chunk covers everything left down
                // to the end time in one piece.
                if (m_currentIteration < m_maxIterations)
                {
                    iterationEndTime = m_currentIterationTime - m_iterationInterval;    

                    // Clamps the final partial chunk to the end time.
                    if ((iterationEndTime < m_endIterationTime) || (m_currentIteration > m_maxIterations))
                        iterationEndTime = m_endIterationTime;      
                }
                else
                {
                    iterationEndTime = m_endIterationTime;
                }

                // if we are past our max date time then simple return our end as DateTime.MaxValue
                if (m_currentIterationTime == DateTime.MaxValue)
                    yield return new Range<DateTime>(iterationEndTime, DateTime.MaxValue);
                else
                    yield return new Range<DateTime>(iterationEndTime, m_currentIterationTime);

                // State lives in fields, so enumerating the same instance concurrently or twice
                // shares and resets these values.
                ++m_currentIteration;
                m_currentIterationTime = iterationEndTime;
            }
            yield break;
       
        }

        #endregion

    }
}
