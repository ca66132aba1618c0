# Stand-in of the GCAM-CA model's samplepoint.py <sampledata> <output>: reads each .tif in
# <sampledata> as a grid of land-use codes, one byte a cell, and writes <output>/samplepoint.csv,
# every fourth cell of each tif as a sample point, and <output>/landuse2010statistic.csv,
# the number of cells of each code over all tifs.
import collections
import os
import sys

sampledata, output = sys.argv[1], sys.argv[2]
if not os.path.isdir(output):
    os.makedirs(output)
counts = collections.Counter()
with open(os.path.join(output, 'samplepoint.csv'), 'w') as out:
    out.write('tif,cell,landuse\n')
    for name in sorted(n for n in os.listdir(sampledata) if n.lower().endswith('.tif')):
        with open(os.path.join(sampledata, name), 'rb') as f:
            cells = bytearray(f.read())
        counts.update(cells)
        for i in range(0, len(cells), 4):
            out.write('%s,%d,%d\n' % (name, i, cells[i]))
with open(os.path.join(output, 'landuse2010statistic.csv'), 'w') as out:
    out.write('landuse,cells\n')
    for code in sorted(counts):
        out.write('%d,%d\n' % (code, counts[code]))
