# Stand-in of the GCAM-CA model's specialization.py <sampledata> <output>: for each row of
# <sampledata>/BAUchangeGCAM.csv (a name, then numbers) writes <output>/tif/<name>.tif, 100 cells
# shared among the land-use codes of <output>/train_model.m, each code shifted by the row's sum.
import os
import re
import sys

sampledata, output = sys.argv[1], sys.argv[2]
with open(os.path.join(output, 'train_model.m')) as f:
    shares = [(int(c), float(s)) for c, s in re.findall(r'share\((\d+)\) = ([\d.e+-]+);', f.read())]
with open(os.path.join(sampledata, 'BAUchangeGCAM.csv')) as f:
    rows = [line.strip().split(',') for line in f if line.strip()][1:]
if not os.path.isdir(os.path.join(output, 'tif')):
    os.makedirs(os.path.join(output, 'tif'))
for row in rows:
    change = int(sum(float(v) for v in row[1:]))
    cells = bytearray()
    for code, share in shares:
        cells += bytearray([(code + change) % 256] * int(round(share * 100)))
    with open(os.path.join(output, 'tif', row[0] + '.tif'), 'wb') as out:
        out.write(cells)
